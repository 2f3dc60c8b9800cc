/*
 * Five Safari cleaner tasks that set only a name, an image index and an identifier. None of them
 * overrides Run or Detector, so scanning and detection come entirely from BaseAppProcess.
 */
namespace torranor.client
{
    public class Safari_InternetCache : Cleaner.BaseAppProcess
    {
        public override string Name { get { return "Internet Cache"; } }
        /// <summary>
        /// All Safari tasks share image index 3, just as the Chrome tasks share 4 and the Internet
        /// Explorer tasks share 1.
        /// </summary>
        public override int ImageIndex { get { return 3; } }
        /// <summary>
        /// Names repeat across browsers, for example Internet Cookies for Chrome, Internet Explorer
        /// and Safari, while each UniqueId string differs.
        /// </summary>
        public override string UniqueId { get { return "AC5C06A6-D1FA-45F6-8B20-6F3C8DA83458"; } }

    }


    public class Safari_InternetHistory : Cleaner.BaseAppProcess
    {
        /// <summary>
        /// Same shape as the other Safari tasks: only the display name and identifier vary.
        /// </summary>
        public override string Name { get { return "Internet History"; } }
        public override int ImageIndex { get { return 3; } }
        public override string UniqueId { get { return "B655EFF8-B405-4B37-94A5-551659FF0A13"; } }

    }



    public class Safari_InternetCookies : Cleaner.BaseAppProcess
    {
        public override string Name { get { return "Internet Cookies"; } }
        public override int ImageIndex { get { return 3; } }
        public override string UniqueId { get { return "2FA63CBA-F8CB-4D09-A6BC-9D0FA030598D"; } }

    }

    public class Safari_DownloadHistory : Cleaner.BaseAppProcess
    {
        /// <summary>
        /// Download History is also used as a Chrome task name; only UniqueId distinguishes the
        /// two.
        /// </summary>
        public override string Name { get { return "Download History"; } }
        public override int ImageIndex { get { return 3; } }
        public override string UniqueId { get { return "9ED3CDEB-52E3-479A-B201-4B80A57734AC"; } }

    }


    public class Safari_Passwords : Cleaner.BaseAppProcess
    {
        /// <summary>
        /// Saved Passwords likewise appears for Chrome and Internet Explorer.
        /// </summary>
        public override string Name { get { return "Saved Passwords"; } }
        public override int ImageIndex { get { return 3; } }
        public override string UniqueId { get { return "D9A39AD2-8666-4037-9AE8-A98C51EF064E"; } }

    }
}
