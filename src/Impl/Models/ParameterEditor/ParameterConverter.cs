/*
 * Converts between integer step indexes and normalized values. Index 3 of 6 steps is 0.5, and 0.55
 * with 6 steps rounds to step 3, giving 0.5.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using System;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
	//*******************************************************

	internal static class ParameterConverter
	{
		public static double IndexValueToNormValue(int indexValue, int stepCount)
		{
			return ((double)indexValue / stepCount);
		}

		public static int NormValueToIndexValue(double normValue, int stepCount)
		{
			return (int)System.Math.Round(normValue * stepCount);
		}

		public static double NormValueToSteppedNormValue(double normValue, int stepCount)
		{
			// A step count of 0 means unstepped, so the value passes through unchanged.
			if (stepCount == 0) {
				return normValue;
			}
			return System.Math.Round(normValue * stepCount) / stepCount;
		}
	}
}
