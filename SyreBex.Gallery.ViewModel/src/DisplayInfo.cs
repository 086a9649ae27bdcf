/*
 * Carries what Show needs to display one gallery file: the file, edge flags, gallery status and
 * rotation.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Gallery.ViewModel
{
    public class DisplayInfo
    {
        public GalleryFile model;
        public bool IsAtLeft;
        public bool IsAtRight;

        public CurrentGalleryStatus galleryStatus;

        public int RotationIndex;

    }
}
