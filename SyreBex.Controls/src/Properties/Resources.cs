/*
 * Gives lazy access to this assembly's embedded resources, looked up under the base name
 * SyreBex.Controls.Properties.Resources.
 */
using System.Resources;

namespace SyreBex.Controls.Properties
{
    /// <summary>
    /// 资源类：用户体验计划页面 "uxp" 与服务条款页面 "WebsiteServiceTerms_&lt;语言&gt;"（语言中的 "-" 写作 "_"），
    /// 内容在 Resources.resx
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// 按名称取资源：ResourceManager.GetObject(name)，没有的名称返回 null
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                // Created on first access and reused after that, so every lookup goes through the
                // same manager.
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("SyreBex.Controls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
