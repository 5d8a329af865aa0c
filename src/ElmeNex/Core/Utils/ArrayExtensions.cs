using System;

namespace ElmeNex.Core.Utils
{
	public static class ArrayExtensions
	{
		/// <summary>Returns a copy of _length elements starting at _index.</summary>
		public static T[] SubArray<T>(this T[] _data, int _index, int _length)
		{
			T[] result = new T[_length];
			Array.Copy(_data, _index, result, 0, _length);
			return result;
		}
	}
}
