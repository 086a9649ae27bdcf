/*
 * Carries only a version string, which stays "2.0" unless the caller sets it.
 */
namespace SyreBex.Model.Basic
{
    public class GetLastOperationRequest
    {
        /// <summary>
        /// çæ¬å·ï¼è°ç¨å®2.0æ¥å£éè¦è®¾ç½®2.1<br/>
        /// éç¨åè¡¨ç¤ºçæ¬å·æ¥ç§CBS çCMDä½¿ç¨çæ¬OPLog=2.0
        /// </summary>
        public string version { get; set; } = "2.0";
    }
}
