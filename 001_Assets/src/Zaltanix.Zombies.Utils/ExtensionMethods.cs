namespace Zaltanix.Zombies.Utils
{
    using System.Collections.Generic;
    using Zaltanix.Frameworks.Components.LocalEvents;
    using Zaltanix.Zombies.Controllers.Sounds;
    using Zaltanix.Zombies.Model.Combat;
    using Zaltanix.Zombies.Model.Weapons;
    using Zaltanix.Zombies.Views.Combat;
    using Zaltanix.Zombies.Views.Weapons;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A collection of useful methods for each class
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Rotates a vector around a pivot
        /// </summary>
        /// <param name="point">The point to rotate</param>
        /// <param name="pivot">The pivot to take in account</param>
        /// <param name="angles">The angle to rotate</param>
        /// <returns>The rotated vector3</returns>
        public static Vector3 RotateAround(this Vector3 point, Vector3 pivot, Quaternion angles) 
        {
            // Rotates the offset from the pivot, then adds the pivot back. Point (1, 0, 0) around
            // the origin, turned 90 degrees about Y, gives (0, 0, -1).
            return angles * (point - pivot) + pivot;
        }

        /// <summary>
        /// Rotates a vector around a pivot
        /// </summary>
        /// <param name="point">The point to rotate</param>
        /// <param name="pivot">The pivot to take in account</param>
        /// <param name="angles">The angle to rotate</param>
        /// <returns>The rotated vector3</returns>
        public static Vector3 RotateAround(this Vector3 point, Vector3 pivot, Vector3 angles)
        {
            // Angles are Euler degrees, converted through Quaternion.Euler.
            return Quaternion.Euler(angles) * (point - pivot) + pivot;
        }

        /// <summary>
        /// Clamps the value between specified values
        /// </summary>
        /// <param name="value">Value to clamp</param>
        /// <param name="min">The min value</param>
        /// <param name="max">The max value</param>
        /// <returns>The clamped value</returns>
        public static int Clamp(this int value, int min, int max)
        {
            // Min is checked first. When min > max, values up to min give min and all others give
            // max.
            if (value <= min) return min;
            if (value >= max) return max;
            return value;
        }

        /// <summary>
        /// Clamps the value between specified values
        /// </summary>
        /// <param name="value">Value to clamp</param>
        /// <param name="min">The min value</param>
        /// <param name="max">The max value</param>
        /// <returns>The clamped value</returns>
        public static float Clamp(this float value, float min, float max)
        {
            // Same ordering as the int overload. NaN fails both comparisons and is returned
            // unchanged.
            if (value <= min) return min;
            if (value >= max) return max;
            return value;
        }

        /// <summary>
        /// Converts a dictionary to a readable string
        /// </summary>
        /// <param name="dic">Dictionary to print</param>
        /// <returns>The readable string</returns>
        public static string ToReadableString<TKey, TValue>(this IDictionary<TKey, TValue> dic)
        {
            string retVal = string.Empty;

            ICollection<TKey> Keys = dic.Keys;
            ICollection<TValue> Values = dic.Values;
            foreach (KeyValuePair<TKey, TValue> kvp in dic)
            {
                // Each pair becomes one line, like ['a': '1']. An empty dictionary gives an empty
                // string.
                retVal += string.Format("['{0}': '{1}']\n", kvp.Key, kvp.Value);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the position on the left side of the grid coordinates
        /// </summary>
        public static Vector2 Left(this Vector2 position)
        {
            // Grid y grows upward: Top adds (0, 1) and Bottom subtracts it.
            return position - Vector2.right;
        }

        /// <summary>
        /// Returns the position on the right side of the grid coordinates
        /// </summary>
        public static Vector2 Right(this Vector2 position)
        {
            return position + Vector2.right;
        }

        /// <summary>
        /// Returns the position on the top side of the grid coordinates
        /// </summary>
        public static Vector2 Top(this Vector2 position)
        {
            return position + Vector2.up;
        }

        /// <summary>
        /// Returns the position on the bottom side of the grid coordinates
        /// </summary>
        public static Vector2 Bottom(this Vector2 position)
        {
            return position - Vector2.up;
        }

        /// <summary>
        /// Converts a 2D string array to a readable string
        /// </summary>
        /// <param name="array">Array to print</param>
        /// <returns>The readable string</returns>
        public static string ToReadableString(this string[,] array)
        {
            string result = string.Empty;

            // Rows are written from y = 0, so the bottom grid row is the first line of the text.
            for (int y = 0; y < array.GetLength(1); y++)
            {
                for (int x = 0; x < array.GetLength(0); x++)
                {
                    result += "[" + array[x, y] + "]";
                }

                result += "\n";
            }

            return result;
        }

        public static string ToReadableTime(this int seconds)
        {
            // At most two units are shown: the largest nonzero one, plus the next if nonzero. 3725
            // gives "1h 2m", 90061 gives "1d 1h", 45 gives "45s".
            System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);
            string result = string.Empty;

            if (t.Duration().Days > 0)
            {
                result = string.Format("{0}{1}", string.Format("{0}d", t.Days), t.Hours > 0 ? string.Format(" {0}h", t.Hours) : string.Empty);
            } else if (t.Duration().Hours > 0)
            {
                result = string.Format("{0}{1}", string.Format("{0}h", t.Hours), t.Minutes > 0 ? string.Format(" {0}m", t.Minutes) : string.Empty);
            }
            else if (t.Duration().Minutes > 0)
            {
                result = string.Format("{0}{1}", string.Format("{0}m", t.Minutes), t.Seconds > 0 ? string.Format(" {0}s", t.Seconds) : string.Empty);
            }

            if (string.IsNullOrEmpty(result))
            {
                // Reached when the span is under one minute. Zero seconds gives "0s".
                result = string.Format("{0}", t.Duration().Seconds > 0 ? string.Format("{0}s", t.Seconds) : "0s");
            }

            return result;
        }

        /// <summary>
        /// Sets an animator playback position to a certain value
        /// </summary>
        /// <param name="self">The animator to set time</param>
        /// <param name="value">The time value</param>
        /// <param name="layer">The layer of the animator</param>
        /// <returns>The same animator</returns>
        public static Animator SetTimeForCurrentClip(this Animator self, float value, int layer = 0)
        {
            var info = self.GetCurrentAnimatorStateInfo(layer);
            // Layer -1 lets Animator.Play pick the state by its hash. Value is normalized time,
            // with 0 the start and 1 the end of the clip.
            self.Play(info.fullPathHash, -1, value);
            return self;
        }
    }
}
