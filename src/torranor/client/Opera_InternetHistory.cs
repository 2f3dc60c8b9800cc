/*
 * Supplies the display name, image index and identifier of an internet history entry for the base
 * class to list.
 */
namespace torranor.client
{
    public class Opera_InternetHistory : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get { return "Internet History"; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        public override string UniqueId
        {
            get { return "C30BD831-44E4-413E-BC02-9BB5CFE73575"; }
        }
    }
}
