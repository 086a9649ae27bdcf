/*
 * Carries a command's event arguments together with an extra parameter object.
 */
using System;
using System.Windows;


namespace SyreBex.Common
{
    public class ExCommandParameter
    {
        public EventArgs EventArgs { set; get; }

        public Object Parameter { set; get; }
    }
}
