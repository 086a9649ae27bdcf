/*
 * Bindable view state for a storage usage bar: byte totals per category, the display length of
 * each category's segment, a theme object per segment and several visibility flags. Setting a
 * category total to a positive value adds one to ShowCount, while setting it to zero or less
 * removes that category's key from DicCapacityHorizontalValues, so the dictionary has to be
 * assigned before the totals. ShowCount only grows here, because nothing in this class resets it
 * or subtracts from it. The length properties and EmptyLenStar are plain values that other code
 * computes and writes.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model.FamilyShare;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.Model
{
    /// <summary>
    /// 容量使用情况model
    /// </summary>
    public class CapacityUsageModel : BindableBase
    {
        /// <summary>
        /// AllStorage and HasUsed have no side effects, unlike the per-category totals below.
        /// </summary>
        private long allStorage;
        /// <summary>
        /// 总空间
        /// </summary>
        public long AllStorage
        {
            get { return allStorage; }
            set
            {
                SetProperty(ref allStorage, value);
            }
        }

        private long hasUsed;
        /// <summary>
        /// 使用空间
        /// </summary>
        public long HasUsed
        {
            get { return hasUsed; }
            set
            {
                SetProperty(ref hasUsed, value);
            }
        }

        private long backups;
        /// <summary>
        /// 备份
        /// </summary>
        public long Backups
        {
            get { return backups; }
            set
            {
                // The value is stored before counting, so ShowCount changes after the Backups
                // notification. Example: with ShowCount at 0, setting Backups to 2048 gives 1, and
                // setting it again to 4096 gives 2, because every positive assignment counts, not
                // only the first.
                SetProperty(ref backups, value);
                if (value > 0)
                {
                    ShowCount++;
                }
                else
                {
                    // Remove on an absent key just returns false, so a zero total for a category
                    // never added does no harm; the call does need the dictionary itself to be
                    // non-null.
                    DicCapacityHorizontalValues.Remove("Backups");
                }
            }
        }

        private long gallery;
        /// <summary>
        /// 图库
        /// </summary>
        public long Gallery
        {
            get { return gallery; }
            set
            {
                // Same rule as Backups, under the key Gallery; for example, Gallery = 0 drops that
                // key and leaves ShowCount unchanged.
                SetProperty(ref gallery, value);
                if (value > 0)
                {
                    ShowCount++;
                }
                else
                {
                    DicCapacityHorizontalValues.Remove("Gallery");
                }
            }
        }        

        private long collection;
        /// <summary>
        /// 文档
        /// </summary>
        public long Collection
        {
            get { return collection; }
            set
            {
                SetProperty(ref collection, value);
                if (value > 0)
                {
                    ShowCount++;
                }
                else
                {
                    // Collection totals use the key Collection, matching the property name.
                    DicCapacityHorizontalValues.Remove("Collection");
                }
            }
        }

        private long appData;
        /// <summary>
        /// 应用数据（手动备份的通讯录、短信等）
        /// </summary>
        public long AppData
        {
            get { return appData; }
            set
            {
                SetProperty(ref appData, value);
                if (value > 0)
                {
                    ShowCount++;
                }
                else
                {
                    // AppData totals use the key AppData, and AppDataLenVisibility is not touched
                    // here, so it must be set separately.
                    DicCapacityHorizontalValues.Remove("AppData");
                }
            }
        }

        private long familyData;
        /// <summary>
        /// 家庭共享使用空间
        /// </summary>
        public long FamilyData
        {
            get { return familyData; }
            set
            {
                SetProperty(ref familyData, value);
                if (value > 0)
                {
                    ShowCount++;
                }
                else
                {
                    // The key for the family total is FamilyData while its length property is
                    // FamilyLen, so key and length names do not pair up by one pattern.
                    DicCapacityHorizontalValues.Remove("FamilyData");
                }
            }
        }

        /// <summary>
        /// The length values are doubles set from outside, and nothing here keeps them consistent
        /// with the long byte totals or with EmptyLenStar.
        /// </summary>
        private double appDataLen;
        /// <summary>
        /// 应用数据占用长度
        /// </summary>
        public double AppDataLen
        {
            get { return appDataLen; }
            set
            {
                SetProperty(ref appDataLen, value);
            }
        }

        private double collectionLen;
        /// <summary>
        /// 云盘占用长度
        /// </summary>
        public double CollectionLen
        {
            get { return collectionLen; }
            set
            {
                SetProperty(ref collectionLen, value);
            }
        }

        private double galleryLen;
        /// <summary>
        /// 图库占用长度
        /// </summary>
        public double GalleryLen
        {
            get { return galleryLen; }
            set
            {
                SetProperty(ref galleryLen, value);
            }
        }

        private double backupsLen;
        /// <summary>
        /// 备份占用长度
        /// </summary>
        public double BackupsLen
        {
            get { return backupsLen; }
            set
            {
                SetProperty(ref backupsLen, value);
            }
        }

        private double familyLen;
        /// <summary>
        /// 家庭共享占用长度
        /// </summary>
        public double FamilyLen
        {
            get { return familyLen; }
            set
            {
                SetProperty(ref familyLen, value);
            }
        }

        private int galleryStatus;
        public int GalleryStatus
        {
            get { return galleryStatus; }
            set
            {
                SetProperty(ref galleryStatus, value);
            }
        }

        private Visibility fullStatus = Visibility.Collapsed;
        public Visibility FullStatus
        {
            get { return fullStatus; }
            set
            {
                SetProperty(ref fullStatus, value);
            }
        }

        private Visibility visibility = Visibility.Collapsed;
        public Visibility Visibility
        {
            get
            {
                return visibility;
            }
            set
            {
                SetProperty(ref visibility, value);
            }
        }

        /// <summary>
        /// Visibility and FullStatus start Collapsed, whereas ShowLoading has no initializer and
        /// starts Visible, the zero value of the enum.
        /// </summary>
        private Visibility _showLoading;
        /// <summary>
        /// 默认显示
        /// </summary>
        public Visibility ShowLoading
        {
            get { return _showLoading; }
            set
            {
                SetProperty(ref _showLoading, value);
            }
        }

        /// <summary>
        /// ShowCount is the number of positive category assignments so far; the five category
        /// setters raise it instead of computing it from the current totals.
        /// </summary>
        private int _showCount;
        /// <summary>
        /// 显示个数
        /// </summary>
        public int ShowCount
        {
            get { return _showCount; }
            set
            {
                SetProperty(ref _showCount, value);
            }
        }

        /// <summary>
        /// There is no initializer, so EmptyLenStar holds default(GridLength) until other code
        /// assigns it.
        /// </summary>
        private GridLength emptyLenStar;
        /// <summary>
        /// 空白长度占用比(默认原尺寸,会异步修改)
        /// </summary>
        public GridLength EmptyLenStar
        {
            get { return emptyLenStar; }
            set
            {
                SetProperty(ref emptyLenStar, value);
            }
        }

        private Visibility _appDataLenVisibility = Visibility.Collapsed;
        /// <summary>
        /// 其他隐藏
        /// </summary>
        public Visibility AppDataLenVisibility
        {
            get { return _appDataLenVisibility; }
            set
            {
                SetProperty(ref _appDataLenVisibility, value);
            }
        }

        /// <summary>
        /// The dictionary starts null, and the category setters only remove keys from it, so adding
        /// entries is left to the code that assigns it.
        /// </summary>
        private Dictionary<string, int> _dicCapacityHorizontalValues;
        /// <summary>
        /// 存放不同项目显示的快照像素集合(因为当选择其中两个的时候屏幕像素长度会变化)
        /// </summary>
        public Dictionary<string, int> DicCapacityHorizontalValues
        {
            get { return _dicCapacityHorizontalValues; }
            set
            {
                SetProperty(ref _dicCapacityHorizontalValues, value);
            }
        }

        /// <summary>
        /// There are five theme objects, one per segment, and each starts null and notifies only
        /// when replaced as a whole.
        /// </summary>
        private SpaceControlTheme _backUp;
        public SpaceControlTheme BackUp
        {
            get { return _backUp; }
            set
            {
                SetProperty(ref _backUp, value);
            }
        }

        private SpaceControlTheme _drive;
        public SpaceControlTheme Drive
        {
            get { return _drive; }
            set
            {
                SetProperty(ref _drive, value);
            }
        }

        private SpaceControlTheme _photos;
        public SpaceControlTheme Photos
        {
            get { return _photos; }
            set
            {
                SetProperty(ref _photos, value);
            }
        }

        private SpaceControlTheme _other;
        public SpaceControlTheme Other
        {
            get { return _other; }
            set
            {
                SetProperty(ref _other, value);
            }
        }

        private SpaceControlTheme _family;
        public SpaceControlTheme Family
        {
            get { return _family; }
            set
            {
                SetProperty(ref _family, value);
            }
        }
    }
}
