/*
 * Samples a keyframed track at _curFrame and stores one value in _v3Output, _colorOut or
 * _flOutput. _myFrame lists key frame numbers in ascending order, and the value array chosen by
 * the flags holds one entry per key. Before the first key the first value is used, and from the
 * last key on the last value is held. Between keys, the two values around _curFrame are blended.
 */
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;

public struct myJobs : IJobParallelFor
{
    /// <summary>
    /// _isFloat selects _myFloat. Otherwise _isColor selects _myColor, and with both flags false
    /// _myVector is used.
    /// </summary>
    public NativeArray<float> _myFloat;
    public NativeArray<float> _myFrame;
    public NativeArray<Vector3> _myVector;
    public NativeArray<Color> _myColor;
    public Vector3 _v3Output;
    public float _flOutput;
    public float _curFrame;
    public Color _colorOut;
    public bool _isFloat, _isColor;

    float oldInput, oldOutput;

    /// <summary>
    /// index is never read, so every call computes the same sample from _curFrame.
    /// </summary>
    public void Execute(int index)
    {
        if(_curFrame < _myFrame[0])
        {
            if(!_isFloat)
            {
                if(!_isColor)
                {
                    _v3Output = _myVector[0];
                }
                if(_isColor)
                {
                    _colorOut = _myColor[0];
                }
            }
            else if(_isFloat)
            {
                _flOutput = _myFloat[0];
            }            
            return;
        }
        // At or after the last keyframe, the last value is held.
        if(_curFrame >= _myFrame[_myFrame.Length - 1])
        {
            if(!_isFloat)
            {
                if(!_isColor)
                {
                    _v3Output = _myVector[_myVector.Length - 1];
                }
                else
                {
                    _colorOut = _myColor[_myColor.Length - 1];
                }
            }
            else
            {
                _flOutput = _myFloat[_myFloat.Length - 1];
            }
            return;
        }
        if(_curFrame >= _myFrame[0] && _curFrame <= _myFrame[_myFrame.Length - 1])
        {
            // Looks for _myFrame[i] <= _curFrame < _myFrame[i+1].
            for(int i = 0; i < _myFrame.Length - 1; i++)
            {
                if(_curFrame >= _myFrame[i] && _curFrame < _myFrame[i + 1])
                {
                    // The blend factor counts from _curFrame + 1. With keys at frames 0 and 10 and
                    // _curFrame 4, it is (4 + 1 - 0) / 10 = 0.5.
                    float flLerp = (_curFrame + 1 - _myFrame[i]) / (_myFrame[i + 1] - _myFrame[i]);
                    if(!_isFloat)
                    {
                        if(!_isColor)
                        {
                            _v3Output = Vector3.Lerp(_myVector[i], _myVector[i + 1], flLerp);
                        }
                        else
                        {
                            _colorOut = Color.Lerp(_myColor[i], _myColor[i + 1], flLerp);
                        }
                        
                    }
                    else
                    {
                        _flOutput = Mathf.Lerp(_myFloat[i], _myFloat[i + 1], flLerp);
                    }
                    // Stops at the first pair of keys that brackets _curFrame.
                    break;
                }
            }
            return;
        }
    }
}
