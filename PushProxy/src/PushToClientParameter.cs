/*
 * Read-only message passed to the client. Its fields can be set only from inside this assembly.
 */
using System;

namespace PushProxy
{
    public  class PushToClientParameter
    {
        internal  String cmd;

        internal String content;

        public string Cmd
        {
            get { return cmd; }
        }

        public string Content
        {
            get { return content; }
        }
    }
}
