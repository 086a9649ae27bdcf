using System.Collections.Generic;

using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Service.Briefing
{
	/// <summary>
	/// Used to compare GalleryFile to remove duplicates
	/// </summary>
	public class GalleryFileComparer : IEqualityComparer<GalleryFile>
	{
		#region IEqualityComparer interface

		/// <summary>
		/// compare
		/// </summary>
		public bool Equals(GalleryFile x, GalleryFile y)
		{
			// Two files count as the same item when their UniqueId values match; both arguments
			// are dereferenced, so neither may be null.
			return x.UniqueId == y.UniqueId;
		}

		/// <summary>
		/// Get HashCode
		/// </summary>
		public int GetHashCode(GalleryFile obj)
		{
			// The hash comes from the object itself rather than from UniqueId, so set operations
			// such as Distinct only merge files whose own hash codes also collide.
			return obj.GetHashCode();
		}

		#endregion
	}
}
