namespace FreezeRunner
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int layout1 = 0x7f050001;
            public const int txtuser = 0x7f050002;
            public const int tap = 0x7f050003;
            public const int txtScores = 0x7f050004;
            public const int webView1 = 0x7f050005;
        }

        public partial class Layout
        {
            public const int Webview = 0x7f030000;
        }
    }
}
