/*
 * Property types for space configuration. SpaceOMModel names a key, a version and a ConfigModel,
 * whose ConfigFile gives a hash and a URL. SpaceJsonModel holds the usage colour list and the
 * family-sharing language, page parameters and page texts, with a date and a long version.
 * SpaceProperties is a separate list of themes keyed by SpaceNameType.
 */
using SyreBex.Common.Enum;
using System.Collections.Generic;

namespace SyreBex.Model.FamilyShare
{
    /// <summary>
    /// The root document shape: cloud_space_usage and share_family each carry their own Language
    /// reference.
    /// </summary>
    public class SpaceJsonModel
    {
        public CloudSpaceUsage cloud_space_usage { get; set; }

        public string date { get; set; }

        public ShareFamily share_family { get; set; }

        public long version { get; set; }
    }

    /// <summary>
    /// Each item pairs a key with a colour string, and language points to a hash, a URL and an int
    /// version.
    /// </summary>
    public class CloudSpaceUsage
    {
        public List<SpaceColor> items { get; set; }

        public Language language { get; set; }
    }

    public class SpaceColor
    {
        public string color { get; set; }

        public string key { get; set; }
    }

    /// <summary>
    /// This Language has the same three members as the OM Language type, but it is a separate type
    /// made of properties.
    /// </summary>
    public class Language
    {
        public string hash { get; set; }

        public string url { get; set; }

        public int version { get; set; }
    }

    public class ShareFamily
    {
        public Language language { get; set; }

        /// <summary>
        /// The property is spelled page_parmas, so a serializer that matches names binds it only to
        /// a key with that exact spelling.
        /// </summary>
        public PageParms page_parmas { get; set; }

        public StaticPages static_pages { get; set; }
    }

    /// <summary>
    /// All four members are strings, including the show-more values, so callers must compare or
    /// parse them as text.
    /// </summary>
    public class PageParms
    {
        public string start1_show_more { get; set; }

        public string start2_show_more { get; set; }

        public string start1_more_uri { get; set; }

        public string start2_more_uri { get; set; }
    }

    /// <summary>
    /// Every member is a string of page text or a button label, and buy_tile keeps its spelling as
    /// it stands.
    /// </summary>
    public class StaticPages
    {
        public string member_upgrade_title { get; set; }

        public string start2_title { get; set; }

        public string buy_main_text { get; set; }

        public string member_stop_title { get; set; }

        public string start2_main_text { get; set; }

        public string join_title { get; set; }

        public string join_main_text { get; set; }

        public string member_upgrade_main_text { get; set; }

        public string buy_tile { get; set; }

        public string member_accept_notice_title { get; set; }

        public string member_upgrade_button2 { get; set; }

        public string stop_title { get; set; }

        public string stop_main_text { get; set; }

        public string join_insuff_button1 { get; set; }

        public string join_insuff_button2 { get; set; }

        public string join_button2 { get; set; }

        public string id { get; set; }

        public string join_button1 { get; set; }

        public string member_upgrade_button1 { get; set; }

        public string join_insuff_title { get; set; }

        public string join_insuff_main_text { get; set; }

        public string stop_notice_member_main_text { get; set; }

        public string member_stop_main_text { get; set; }

        public string finish_main_text { get; set; }

        public string member_accept_notice_main_text { get; set; }

        public string member_stop_button1 { get; set; }

        public string start1_main_text { get; set; }

        public string finish_button1 { get; set; }

        public string member_stop_button2 { get; set; }

        public string start1_button2 { get; set; }

        public string stop_button2 { get; set; }

        public string stop_button1 { get; set; }

        public string start1_title { get; set; }

        public string start2_button2 { get; set; }

        public string start2_button1 { get; set; }

        public string finish_button2 { get; set; }

        public string buy_comment1 { get; set; }

        public string start1_button1 { get; set; }

        public string buy_comment2 { get; set; }

        public string finish_title { get; set; }

        public string stop_notice_member_title { get; set; }
    }

    /// <summary>
    /// Points to a configuration through a key, an int version and a config holding an etag, an int
    /// type and a file.
    /// </summary>
    public class SpaceOMModel
    {
        public string key { get; set; }

        public int version { get; set; }

        public ConfigModel config { get; set; }
    }

    public class ConfigModel
    {
        public string etag { get; set; }

        public int type { get; set; }

        public ConfigFile file { get; set; }
    }

    public class ConfigFile
    {
        public string hash { get; set; }

        public string url { get; set; }
    }

    /// <summary>
    /// An in-memory theme list in which each entry maps a SpaceNameType to a display name and a
    /// colour string.
    /// </summary>
    public class SpaceProperties
    {
        public List<SpaceControlTheme> ControlThemes { get; set; }
    }

    public class SpaceControlTheme
    {
        public SpaceNameType Type { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }
    }
}
