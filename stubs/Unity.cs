// Stand-in for Unity's job system types that myJobs uses: NativeArray and IJobParallelFor.
namespace Unity.Collections
{
    public enum Allocator { Temp, TempJob, Persistent }

    public struct NativeArray<T> where T : struct
    {
        readonly T[] items;

        public NativeArray(T[] array, Allocator allocator) { items = (T[])array.Clone(); }

        public T this[int index] { get => items[index]; set => items[index] = value; }

        public int Length => items.Length;
    }
}

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }
}
