/*
 * Supplies the display name, image index and identifier of a saved passwords entry for the base
 * class to list.
 */
namespace torranor.client
{
    public class Opera_Passwords : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get { return "Saved Passwords"; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        public override string UniqueId
        {
            get { return "17B127F6-E066-46BA-BF5E-D1F346FCB661"; }
        }
    }
}
