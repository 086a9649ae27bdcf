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
			// The hash comes from UniqueId, matching Equals, so set operations
			// such as Distinct merge files that share the same UniqueId.
			return EqualityComparer<object>.Default.GetHashCode(obj.UniqueId);
		}

		#endregion
	}
}
