/*
 * Combines three or four sequences element by element, like LINQ Zip with more inputs. It lazily
 * yields one selector result for each position.
 */
using System;
using System.Collections.Generic;

namespace Scan.ExtensionMethods
{
    public static class IEnumerableExtensions
    {
        public static IEnumerable<TResult> Zip<TFirst, TSecond, TThird, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, IEnumerable<TThird> third, Func<TFirst, TSecond, TThird, TResult> resultSelector)
        {
            // The using declarations in an iterator run when enumeration ends or the caller
            // disposes early, so each enumerator is released either way.
            using var enumeratorFirst = first.GetEnumerator();
            using var enumeratorSecond = second.GetEnumerator();
            using var enumeratorThird = third.GetEnumerator();
            // Stops at the shortest sequence because && short-circuits: once the first input is
            // exhausted, the others are not advanced. For example, lengths 5, 3 and 4 yield 3
            // results.
            while(enumeratorFirst.MoveNext() && enumeratorSecond.MoveNext() && enumeratorThird.MoveNext())
            {
                yield return resultSelector(enumeratorFirst.Current, enumeratorSecond.Current, enumeratorThird.Current);
            }
        }

        public static IEnumerable<TResult> Zip<TFirst, TSecond, TThird, TFourth, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, IEnumerable<TThird> third, IEnumerable<TFourth> fourth, Func<TFirst, TSecond, TThird, TFourth, TResult> resultSelector)
        {
            using var enumeratorFirst = first.GetEnumerator();
            using var enumeratorSecond = second.GetEnumerator();
            using var enumeratorThird = third.GetEnumerator();
            using var enumeratorFourth = fourth.GetEnumerator();
            // Follows the same shortest-length rule across four inputs.
            while (enumeratorFirst.MoveNext() && enumeratorSecond.MoveNext() && enumeratorThird.MoveNext() && enumeratorFourth.MoveNext())
            {
                yield return resultSelector(enumeratorFirst.Current, enumeratorSecond.Current, enumeratorThird.Current, enumeratorFourth.Current);
            }
        }
    }
}
