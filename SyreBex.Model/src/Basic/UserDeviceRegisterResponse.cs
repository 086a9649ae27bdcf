/*
 * Adds no members, so it has only the inherited result code and info.
 */
namespace SyreBex.Model.Basic
{
    public class UserDeviceRegisterResponse : BaseResponse
    {

    }
}
