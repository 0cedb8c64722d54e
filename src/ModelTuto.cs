/*
 * Holds one tutorial step: a mode number, an icon resource name and two localization keys, which
 * Tuto uses to build its view.
 */
namespace Quatelix
{

    public class ModelTuto {

        public int mode;
        public string iconName;
        public string text1Name;
        public string text2Name;

        public ModelTuto(int mode, string iconName, string text1Name, string text2Name)
        {
            this.mode = mode;
            this.iconName = iconName;
            this.text1Name = text1Name;
            this.text2Name = text2Name;
        }

    }

}
