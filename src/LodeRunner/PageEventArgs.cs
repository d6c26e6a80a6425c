/*
 * Carries a page address, plus whether it is an email target, as event data.
 */
using System;

namespace LodeRunner
{
    public class PageEventArgs : EventArgs
    {
        public string Page { get; set; }
        public bool IsEmail;

        public PageEventArgs(string url, bool email = false)
        {
            Page = url;
            IsEmail = email;
        }
    }
}
