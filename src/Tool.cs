using UnityEngine;

public static class Tool
{
    /// <summary>
    /// 배열을 제자리에서 섞음
    /// </summary>
    public static void Shuffle(int[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }
}

public static class Sort
{
    /// <summary>
    /// 노트를 시간 순서로 정렬함
    /// </summary>
    public static void QuickSort(Note[] notes)
    {
        System.Array.Sort(notes, (a, b) => a.data.headMilliSec.CompareTo(b.data.headMilliSec));
    }
}
