using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	public static class AnimatorValueExtensions
	{
		// The animator parameters are named after the values; AnimatorValue runs from 0 without gaps.
		private static readonly int[] hashes = CreateHashes();

		public static int GetHashFromValue(this AnimatorValue value)
		{
			return hashes[(int)value];
		}

		private static int[] CreateHashes()
		{
			string[] names = Enum.GetNames(typeof(AnimatorValue));
			int[] result = new int[names.Length];
			for(int i = 0; i < names.Length; i++)
			{
				result[i] = Animator.StringToHash(names[i]);
			}
			return result;
		}
	}
}
