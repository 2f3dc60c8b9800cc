/*
 * Supplies the display name, image index and identifier of a download history entry for the base
 * class to list.
 */
namespace torranor.client
{
    public class Opera_DownloadHistory : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get { return "Download History"; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        public override string UniqueId
        {
            get { return "AC59E4E1-2B91-420F-A042-09500AC8109D"; }
        }
    }
}
