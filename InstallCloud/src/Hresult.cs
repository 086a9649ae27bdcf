/*
 * Treats any non-negative status as success, following the HRESULT sign convention.
 */
namespace InstallCloud
{
    class Hresult
    {
        public static bool Succeeded(int status)
        {
            return status >= 0;
        }
    }
}
