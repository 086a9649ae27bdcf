using System.Collections.Generic;
using SyreBex.Common.Enum;
using SyreBex.Model;

namespace SyreBex.ViewModel
{
	/// <summary>
	/// Orders the recycle bin first, then spaces with a positive Size by Size descending, then the
	/// rest by parsed Number descending; ties return 0.
	/// </summary>
	public class SpaceCompare : IComparer<CloudSpaceItem>
	{
		public int Compare(CloudSpaceItem x, CloudSpaceItem y)
		{
			int num = NumCompare(x, y);
			return num;
		}

		public int NumCompare(CloudSpaceItem x, CloudSpaceItem y)
		{
			if (x.Icon == CloudSpaceType.RecycleBin) return y.Icon == CloudSpaceType.RecycleBin ? 0 : -1;
			if (y.Icon == CloudSpaceType.RecycleBin) return 1;
			else if (x.Size > 0 && y.Size > 0)
			{
				if (x.Size == y.Size) return 0;
				if ((x.Size - y.Size) <= 0) return 1;
				return -1;
			}
			else if (x.Size > 0)
			{
				return -1;
			}
			else if (y.Size > 0)
			{
				return 1;
			}
			else if (int.Parse(x.Number) == int.Parse(y.Number)) return 0;
			else if ((int.Parse(x.Number) - int.Parse(y.Number)) <= 0) return 1;
			else return -1;
		}
	}
}
