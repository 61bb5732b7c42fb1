/// <summary>
/// Fixed-capacity priority queue held in two parallel arrays; Push sifts a new entry toward index 0
/// while its priority is not greater than its parent's, and Pop returns index 0 and sifts the last
/// entry down from there.
/// </summary>
public class Heap<T>
{
    float[] priorities;
    T[] data;

    public Heap(int maxSize)
    {
        priorities = new float[maxSize];
        data = new T[maxSize];
        Length = 0;
    }

    public int Length { get; private set; }

    public void Clear()
    {
        Length = 0;
    }

    public void Push(T data, float priority)
    {
        // Pushing past the constructor's capacity throws IndexOutOfRangeException, since the
        // arrays never grow.
        this.data[Length] = data;
        priorities[Length] = priority;
        UpHeap(Length++);
    }

    public T Pop()
    {
        T peeked = Peek();
        // On an empty heap this swaps with index -1 and throws.
        Swap(0, Length - 1);
        --Length;
        DownHeap(0);
        return peeked;
    }

    public T Peek()
    {
        return data[0];
    }

    void UpHeap(int idx)
    {
        int nextIdx;
        for (; idx > 0; idx = nextIdx)
        {
            // Parent index is idx>>1, e.g. 5 gives 2; equal priorities keep moving up.
            nextIdx = idx >> 1;
            if (priorities[idx] > priorities[nextIdx])
                break;
            Swap(idx, nextIdx);
        }
    }

    void DownHeap(int idx)
    {
        int nextIdx;
        for (; idx < Length; idx = nextIdx)
        {
            nextIdx = idx;
            // Children are idx<<1 and (idx<<1)+1, e.g. 3 gives 6 and 7; ties move to the child.
            if (idx << 1 < Length && priorities[nextIdx] >= priorities[idx << 1])
                nextIdx = idx << 1;
            if ((idx << 1) + 1 < Length && priorities[nextIdx] >= priorities[(idx << 1) + 1])
                nextIdx = (idx << 1) + 1;
            if (idx == nextIdx)
                break;
            Swap(idx, nextIdx);
        }
    }

    void Swap(int iA, int iB)
    {
        float prio = priorities[iA];
        priorities[iA] = priorities[iB];
        priorities[iB] = prio;
        T d = data[iA];
        data[iA] = data[iB];
        data[iB] = d;
    }
}
