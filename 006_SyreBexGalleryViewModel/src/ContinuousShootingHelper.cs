using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Gallery;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// The burst ("continuous shooting") rules the gallery applies: which files are burst files by
    /// name (NAME_BURSTnnn.jpg, NAME_BURSTnnn_COVER.jpg) and how the files of one burst form a group
    /// around their cover.
    /// </summary>
    public static class ContinuousShootingHelper
    {
        public static readonly string REGEX_BURST_COVER = "([^/]*)_BURST(\\d{3})_COVER.(?i)jpg$";
        public static readonly string REGEX_BURST = "(([^/]*)_BURST)(\\d{3}).(?i)jpg$";

        /// <summary>
        /// Tags a burst file: ContinuousName is the text before "_BURSTnnn" (for
        /// "IMG_001_BURST003_COVER.jpg" it is "IMG_001"); a name with "_COVER" becomes BURST_COVER
        /// with its own UniqueId as CoverUniqueId, any other BURST. Returns false, changing nothing,
        /// for other names.
        /// </summary>
        public static bool Classify(GalleryFile galleryFile)
        {
            if (string.IsNullOrEmpty(galleryFile.FileName)
                || !(Regex.IsMatch(galleryFile.FileName, REGEX_BURST) || Regex.IsMatch(galleryFile.FileName, REGEX_BURST_COVER)))
            {
                return false;
            }
            galleryFile.ContinuousName = Regex.Split(galleryFile.FileName, "(_BURST)(\\d{3})")[0];
            if (galleryFile.FileName.Contains("_COVER"))
            {
                galleryFile.CoverUniqueId = galleryFile.UniqueId;
                galleryFile.ContinuousType = ContinuousShootingType.BURST_COVER;
            }
            else
            {
                galleryFile.ContinuousType = ContinuousShootingType.BURST;
            }
            return true;
        }

        /// <summary>
        /// Groups the files of one album by burst name: the last cover of a name becomes Parent and
        /// every other file of that name on the same side of the recycle bin becomes its Item
        /// (CoverUniqueId = the cover). An earlier cover of the same name is demoted to an Item of
        /// the last one. A cover with no other file keeps its tag. Returns the files whose role was
        /// set, each once.
        /// </summary>
        public static List<GalleryFile> Group(IList<GalleryFile> files)
        {
            List<GalleryFile> changed = new List<GalleryFile>();
            foreach (GalleryFile item in files.Where(IsCover).ToList())
            {
                GalleryFile lastCover = files.Last(x => IsCover(x) && item.ContinuousName.Equals(x.ContinuousName));
                if (lastCover != item)
                {
                    item.CoverUniqueId = lastCover.UniqueId;
                    item.ContinuousType = ContinuousShootingType.Item;
                    AddOnce(changed, item);
                    continue;
                }
                List<GalleryFile> members = files.Where(x => item.ContinuousName.Equals(x.ContinuousName) && !item.UniqueId.Equals(x.UniqueId) && item.IsRecycle == x.IsRecycle).ToList();
                if (members.Count == 0)
                {
                    continue;
                }
                item.ContinuousType = ContinuousShootingType.Parent;
                foreach (GalleryFile member in members)
                {
                    member.ContinuousType = ContinuousShootingType.Item;
                    member.CoverUniqueId = item.UniqueId;
                    AddOnce(changed, member);
                }
                AddOnce(changed, item);
            }
            return changed;
        }

        private static bool IsCover(GalleryFile file)
        {
            return !string.IsNullOrEmpty(file.FileName) && file.FileName.Contains("_COVER") && !string.IsNullOrEmpty(file.ContinuousName);
        }

        private static void AddOnce(List<GalleryFile> list, GalleryFile file)
        {
            if (!list.Contains(file))
            {
                list.Add(file);
            }
        }
    }
}
