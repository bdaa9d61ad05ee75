/*
 * Plain data holders for top-menu buttons. MenuCommand pairs a MenuInfo with the ICommand it
 * triggers. MenuInfo's constructor fills six properties, and the remaining ones stay at their
 * defaults until set.
 */
using System;
using System.Windows.Input;
using System.Windows;
namespace WelteTra.Infrastructure
{
    public class MenuCommand
    {
        public MenuInfo MenuCommandInfo { get; set; }
        public ICommand MenuDelegateCommand { get; set; }
    }
    public class MenuInfo
    {
        public MenuInfo(int width, int height, string tipTxt,
            KeyGesture keyGesture, string styleKey, string moduleName)
        {
            BtnWidth = width;
            BtnHeight = height;
            // The tooltip text passed in is stored in ImageTag. There is no separate tip property.
            ImageTag = tipTxt;
            KeyInputGesture = keyGesture;
            BtnStyleKey = styleKey;
            ModuleName = moduleName;
        }

        public string ModuleName { get; set; }

        public int BtnWidth { get; set; }
        public int BtnHeight { get; set; }
        public Uri ImageSource { get; set; }
        public string ImageTag { get; set; }
        public TopMenuType MenuType { get; set; }
        public KeyGesture KeyInputGesture { get; set; }
        public string BtnStyleKey { get; set; }
        public object Tag { get; set; }
        public object ContextMenu { get; set; }
    }
}
