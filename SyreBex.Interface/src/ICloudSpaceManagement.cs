/*
 * Contract whose item methods take untyped object arguments, so implementers must cast them;
 * ShowDeleteWarn takes a CloudSpaceType.
 */
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface ICloudSpaceManagement
    {
        void ListBoxItemOperation(object item);

        void CloseWindow();

        void ShowDeleteWarn(CloudSpaceType type);

        void DeletedBackup(object item);
    }
}
