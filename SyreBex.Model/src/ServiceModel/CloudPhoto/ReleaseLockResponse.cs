/*
 * Adds no members, so an unlock reply carries only the fields of BaseCloudPhotoResponse.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class ReleaseLockResponse : BaseCloudPhotoResponse
    {
    }
}
