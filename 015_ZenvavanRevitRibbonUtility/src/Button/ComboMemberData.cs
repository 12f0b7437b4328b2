/*
 * Turns a combo-box member's name, text, optional group name and image into Revit's
 * ComboBoxMemberData, so it can be supplied wherever the base ButtonData asks for its concrete
 * ribbon data.
 */
namespace Zenvavan.RevitRibbonUtility.Button
{
    public class ComboMemberData : ButtonData
    {
        protected internal string GroupName { get; set; }

        public ComboMemberData(string name, string text) : base(name, text) { }

        protected override Autodesk.Revit.UI.RibbonItemData GetAbstractData()
        {
            var abstractData = new Autodesk.Revit.UI.ComboBoxMemberData(_name, _text);
            if (GroupName != null)
                abstractData.GroupName = GroupName;
            // The single Image slot takes the small image first and falls back to the large one;
            // with neither set, Image is left unassigned.
            if (_smallImage != null)
                abstractData.Image = (System.Windows.Media.ImageSource)_smallImage;
            else if (_largeImage != null)
                abstractData.Image = (System.Windows.Media.ImageSource)_largeImage;

            return abstractData;
        }
    }
}
