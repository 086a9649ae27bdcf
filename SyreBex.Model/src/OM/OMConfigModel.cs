/*
 * Field-only types for notice policies. AppConfig and PCConfig have the same shape: a Language
 * reference plus a list of Policies. Each policy can carry action names, a detail page with
 * buttons and a picture, a notice with title, content, times and dayonce, an on-top banner, and a
 * scenario of error ids and user statuses.
 */
using System.Collections.Generic;

namespace SyreBex.Model.OM
{
    public class AppConfig
    {
        public Language language;
        public List<Policies> policies;
    }

    public class Language
    {
        public string hash;
        public string url;
        public int version;
    }

    public class Policies
    {
        public List<string> action;
        public Detail detail;
        public string id;
        public Notice notice;
        public List<string> noticeType;
        public Ontop ontop;
        public Scenario scenario;
    }

    public class Ontop
    {
        public string content;
        /// <summary>
        /// The @ prefix lets the reserved word goto serve as a field name, so the member's name is
        /// goto.
        /// </summary>
        public Goto @goto;
        public List<string> showPages;
    }

    public class Scenario
    {
        public string id;

        public List<string> errorScenarioIds;

        public List<string> userStatus;
    }

    public class Notice
    {
        public string content;

        public double dayonce;

        public int times;

        public string title;

        public Goto @goto;
    }

    public class Goto
    {
        public string type;

        public string uri;
    }

    public class Detail
    {
        public string content;
        public string detailLink;
        public List<ButtonStyle> operButtons;
        public Picture picture;
        public string title;
    }

    public class ButtonStyle
    {
        public string actionType;
        public string name;
    }

    public class Picture
    {
        public string hash;
        public string url;
    }

    public class PCConfig
    {
        public Language language;

        public List<Policies> policies;
    }
}
