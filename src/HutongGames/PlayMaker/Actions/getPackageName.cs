/*
 * Copies the application identifier into packageName when the state is entered, then finishes at
 * once.
 */
using System;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.String)]
    public class getPackageName : FsmStateAction
    {
        public FsmString packageName;
        
        public getPackageName()
        {
            
        }
        
        public override void OnEnter()
        {
            packageName.Value = UnityEngine.Application.identifier;
            Finish();
        }
    }
}
