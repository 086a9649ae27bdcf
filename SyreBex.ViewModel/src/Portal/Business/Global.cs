/*
 * Forwards portal calls to AppManager. Refresh and sync-folder calls go to its Global service,
 * page events go to PurchaseSpace, and a module change becomes a PageType passed to SkipToPage.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace SyreBex.Portal.Business
{
    public class Global
    {
        public void RefreshPC(string json)
        {
            AppManager.Instance.Global.RefreshPC(json);
        }

        public void Init(object json)
        {

        }

        public void OpenSyncFolder(object json)
        {
            AppManager.Instance.Global.OpenSyncFolder();
        }
        public void QuerySyncSwitchOpen(object json)
        {
            AppManager.Instance.Global.QuerySyncSwitchOpen();
        }
        /// <summary>
        /// The raw text is tried first as a PageType name or number. Only if that fails is it
        /// deserialized as JSON, so a quoted page name also matches. If neither matches a PageType,
        /// SkipToPage is not called.
        /// </summary>
        public void ChangeModule(string json)
        {
            PageType pt;
            if (Enum.TryParse<PageType>(json + string.Empty, out pt) ||
                  Enum.TryParse<PageType>(JsonConvert.DeserializeObject(json) + string.Empty, out pt))
            {
                AppManager.Instance.Global.SkipToPage(pt);
            }
        }

        public void PageLoaded(string pageName)
        {
            AppManager.Instance.PurchaseSpace.LoadedPage(pageName);
        }

        public void CloseUpPage(string param)
        {
            AppManager.Instance.PurchaseSpace.CloseUpPage(param);
        }
    }
}
