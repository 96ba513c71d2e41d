/*
 * Finds the index of the element nearest to a search value in an ascending-sorted sequence, with
 * four overloads of BinarySearchClosest for int[], List<int>, float[] and List<float>. Each
 * returns the first or last index when the value lies at or beyond an end. Otherwise it halves a
 * window whose ends bracket the value, moving an end onto the midpoint rather than past it. Once
 * the window holds two neighbours, the matching NeighbourProcess picks the nearer one, preferring
 * the higher index on a tie. An empty input throws on the first element access.
 */
using System.Collections.Generic;
using System;

namespace Alrolio 
{
    // 范型扩展
    public static class Generic
    {
        #region INT Arrays
        // 二分检索最接近输入值的值
        public static int BinarySearchClosest(int[] array, int value)
        {
            // The window starts as the whole array; ascending order is assumed, as nothing here
            // checks it.
            int left = 0;
            int right = array.Length - 1;

            // 靠近左侧边界值 或 大于右侧边界值
            if (value <= array[left]) return left;
            // After these two returns array[left] < value < array[right], so the array has at
            // least two elements and the value lies strictly inside; a one-element array always
            // returns 0 here.
            if (value >= array[right]) return right;
            // 进行二分检索
            int resultIndex = -1;
            while (left <= right)
            {
                // 只剩一个值的时候
                if (left == right)
                {
                    int resultValue = array[left];

                    // 寻找到了对应的值，则直接返回
                    if (value == resultValue)
                    {
                        return left;
                    }
                    else if (value < resultValue)
                    {
                        // Moving left down one makes NeighbourProcess compare the element below
                        // with the one at the old position.
                        left = left - 1;
                        resultIndex = resultIndex = NeighbourProcess(array, left, value);
                        return resultIndex;
                    }
                    else
                    {
                        resultIndex = NeighbourProcess(array, left, value);
                        return resultIndex;
                    }
                }

                // 只剩两个值的情况，直接判定相邻代价
                if (left + 1 == right)
                {
                    // With adjacent ends the value sits between them, so only these two are
                    // candidates; e.g. {1,4,9,16} with 10 goes mid 1 (4) then mid 2 (9), leaving
                    // indices 2 and 3, and distances 1 and 6 return 2.
                    resultIndex = resultIndex = NeighbourProcess(array, left, value);
                    return resultIndex;
                }

                // 进行二分索引
                resultIndex = (left + right) / 2;
                // Integer division floors the midpoint: left 0 and right 3 give 1; for any window
                // wider than two it lies strictly between the ends, so each pass shrinks the
                // window.
                int resultValueMid = array[resultIndex];

                // 寻找到了对应的值，则直接返回
                if (value == resultValueMid)
                {
                    return resultIndex;
                }

                // 往右边执行二分
                if (value > resultValueMid)
                {
                    // Setting left to the midpoint, not one past it, keeps array[left] < value,
                    // which the final neighbour comparison relies on.
                    left = resultIndex;
                }
                // 往左边执行二份
                else if (value < resultValueMid)
                {
                    // Likewise right stays on the midpoint so array[right] > value remains true.
                    right = resultIndex;
                }
            }

            return resultIndex;
        }

        // 返回联系值中两个相邻的索引
        private static int NeighbourProcess(int[] array, int left, int searchValue)
        {
            // Requires left + 1 to be a valid index; the strict < sends a tie to left + 1, so
            // {2,6} with 4 returns index 1.
            int leftValue = array[left];
            int leftValueDis = Math.Abs(leftValue - searchValue);
            int rightValue = array[left + 1];
            int rightValueDis = Math.Abs(rightValue - searchValue);
            return leftValueDis < rightValueDis ? left : (left + 1);
        }
        #endregion

        #region INT List<>
        // 二分检索最接近输入值的值
        public static int BinarySearchClosest(List<int> list, int value)
        {
            // Same steps as the int[] overload, using Count and the List<int> NeighbourProcess.
            int left = 0;
            int right = list.Count - 1;

            // 靠近左侧边界值 或 大于右侧边界值
            if (value <= list[left]) return left;
            // For a one-element list both checks can only return 0; past them list[left] < value <
            // list[right].
            if (value >= list[right]) return right;
            // 进行二分检索
            int resultIndex = -1;
            while (left <= right)
            {
                // 只剩一个值的时候
                if (left == right)
                {
                    int resultValue = list[left];

                    // 寻找到了对应的值，则直接返回
                    if (value == resultValue)
                    {
                        return left;
                    }
                    else if (value < resultValue)
                    {
                        left = left - 1;
                        resultIndex = resultIndex = NeighbourProcess(list, left, value);
                        return resultIndex;
                    }
                    else
                    {
                        resultIndex = NeighbourProcess(list, left, value);
                        return resultIndex;
                    }
                }

                // 只剩两个值的情况，直接判定相邻代价
                if (left + 1 == right)
                {
                    resultIndex = resultIndex = NeighbourProcess(list, left, value);
                    return resultIndex;
                }

                // 进行二分索引
                resultIndex = (left + right) / 2;
                // The midpoint floors, e.g. left 2 and right 7 give 4.
                int resultValueMid = list[resultIndex];

                // 寻找到了对应的值，则直接返回
                if (value == resultValueMid)
                {
                    return resultIndex;
                }

                // 往右边执行二分
                if (value > resultValueMid)
                {
                    left = resultIndex;
                }
                // 往左边执行二份
                else if (value < resultValueMid)
                {
                    right = resultIndex;
                }
            }

            return resultIndex;
        }

        // 返回联系值中两个相邻的索引
        private static int NeighbourProcess(List<int> array, int left, int searchValue)
        {
            // Same distance rule as the int[] version: ties go to left + 1.
            int leftValue = array[left];
            int leftValueDis = Math.Abs(leftValue - searchValue);
            int rightValue = array[left + 1];
            int rightValueDis = Math.Abs(rightValue - searchValue);
            return leftValueDis < rightValueDis ? left : (left + 1);
        }
        #endregion

        #region Float
        // 二分检索最接近输入值的值
        public static int BinarySearchClosest(float[] array, float value)
        {
            // Same search as for int[], but equality uses a float.Epsilon tolerance.
            int left = 0;
            int right = array.Length - 1;

            // 靠近左侧边界值 或 大于右侧边界值
            if (value <= array[left]) return left;
            if (value >= array[right]) return right;
            // 进行二分检索
            int resultIndex = -1;
            while (left <= right)
            {
                // 只剩一个值的时候
                if (left == right)
                {
                    float resultValue = array[left];

                    // 寻找到了对应的值，则直接返回
                    if (Math.Abs(value - resultValue) < float.Epsilon)  
                    {
                        return left;
                    }
                    else if (value < resultValue)
                    {
                        left = left - 1;
                        resultIndex = resultIndex = NeighbourProcess(array, left, value);
                        return resultIndex;
                    }
                    else
                    {
                        resultIndex = NeighbourProcess(array, left, value);
                        return resultIndex;
                    }
                }

                // 只剩两个值的情况，直接判定相邻代价
                if (left + 1 == right)
                {
                    resultIndex = resultIndex = NeighbourProcess(array, left, value);
                    return resultIndex;
                }

                // 进行二分索引
                resultIndex = (left + right) / 2;
                // float.Epsilon is the smallest positive float, so the match test below succeeds
                // only when the difference is exactly zero.
                float resultValueMid = array[resultIndex];

                // 寻找到了对应的值，则直接返回
                if (Math.Abs(value - resultValueMid) < float.Epsilon)
                {
                    return resultIndex;
                }

                // 往右边执行二分
                if (value > resultValueMid)
                {
                    left = resultIndex;
                }
                // 往左边执行二份
                else
                {
                    // A plain else: once the match test failed and value is not greater, the value
                    // is taken to be below the midpoint, so right moves there.
                    right = resultIndex;
                }
            }

            return resultIndex;
        }

        // 返回联系值中两个相邻的索引
        private static int NeighbourProcess(float[] array, int left, float searchValue)
        {
            // Distances are floats, so a tie needs both to be exactly equal; ties again pick left
            // + 1.
            float leftValue = array[left];
            float leftValueDis = Math.Abs(leftValue - searchValue);
            float rightValue = array[left + 1];
            float rightValueDis = Math.Abs(rightValue - searchValue);
            return leftValueDis < rightValueDis ? left : (left + 1);
        }
        #endregion

        #region Float  List<>
        // 二分检索最接近输入值的值
        public static int BinarySearchClosest(List<float> list, float value)
        {
            // Mirrors the float[] overload on a List<float>.
            int left = 0;
            int right = list.Count - 1;

            // 靠近左侧边界值 或 大于右侧边界值
            if (value <= list[left]) return left;
            if (value >= list[right]) return right;
            // 进行二分检索
            int resultIndex = -1;
            while (left <= right)
            {
                // 只剩一个值的时候
                if (left == right)
                {
                    float resultValue = list[left];

                    // 寻找到了对应的值，则直接返回
                    if (Math.Abs(value - resultValue) < float.Epsilon)
                    {
                        return left;
                    }
                    else if (value < resultValue)
                    {
                        left = left - 1;
                        resultIndex = resultIndex = NeighbourProcess(list, left, value);
                        return resultIndex;
                    }
                    else
                    {
                        resultIndex = NeighbourProcess(list, left, value);
                        return resultIndex;
                    }
                }

                // 只剩两个值的情况，直接判定相邻代价
                if (left + 1 == right)
                {
                    resultIndex = resultIndex = NeighbourProcess(list, left, value);
                    return resultIndex;
                }

                // 进行二分索引
                resultIndex = (left + right) / 2;
                // Midpoint and exact-match test as in the float[] version.
                float resultValueMid = list[resultIndex];

                // 寻找到了对应的值，则直接返回
                if (Math.Abs(value - resultValueMid) < float.Epsilon)
                {
                    return resultIndex;
                }

                // 往右边执行二分
                if (value > resultValueMid)
                {
                    left = resultIndex;
                }
                // 往左边执行二份
                else
                {
                    right = resultIndex;
                }
            }

            return resultIndex;
        }

        // 返回联系值中两个相邻的索引
        private static int NeighbourProcess(List<float> list, int left, float searchValue)
        {
            // Reads list[left + 1], so left must be below Count - 1.
            float leftValue = list[left];
            float leftValueDis = Math.Abs(leftValue - searchValue);
            float rightValue = list[left + 1];
            float rightValueDis = Math.Abs(rightValue - searchValue);
            return leftValueDis < rightValueDis ? left : (left + 1);
        }
        #endregion
    }
}
