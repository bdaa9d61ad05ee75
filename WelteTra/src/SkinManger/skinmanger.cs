/*
 * Switches the application between two named skins and remembers the choice in an XML file. Skins
 * maps each name to a resource dictionary that is built on first use. Applying a skin replaces the
 * first merged dictionary of the application resources, saves the name and broadcasts it on the
 * SkinChange token. SetSkin with no name reads the saved choice, falling back to the dark skin
 * when the file is missing or unreadable.
 */
using System;
using System.Collections.Generic;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Common.Utls;
using System.Xml;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System.Windows;
using System.IO;
using SelneTro.Models.Model.EnumType;
using MVVMLight.Messaging;
using RelayCommand = SelneTro.MVVM.RelayCommand<object>;

namespace WelteTra.SkinManger
{
    public class SkinManger : ISkinManger
    {
        /// <summary>
        /// The constructor sets this to LighterSkin, while the saved default is DarkSkin; it
        /// changes only after a dictionary has been applied.
        /// </summary>
        private string m_currentSkin;
        private string _lighterSkin;
        private string _darkSkin;

        /// <summary>
        /// 当前切换到的Skin
        /// </summary>
        public string CurrentSkin
        {
            get { return m_currentSkin; }
        }

        /// <summary>
        /// DarkSkin
        /// </summary>
        public string DarkSkin
        {
            get
            {
                if (string.IsNullOrEmpty(_darkSkin))
                {
                    _darkSkin = "DarkSkin";
                }
                return _darkSkin;
            }
        }
        /// <summary>
        /// LighterSkin
        /// </summary>
        public string LighterSkin
        {
            get
            {
                if (string.IsNullOrEmpty(_lighterSkin))
                {
                    _lighterSkin = "LighterSkin";
                }
                return _lighterSkin;
            }
        }

        Dictionary<string, ResourceDictionary> _skins;

        /// <summary>
        /// Built on first read. The keys equal the skin names, so for example DarkSkin maps to
        /// /Themes/DarkSkin/DarkSkin.xaml in the application's resources.
        /// </summary>
        public Dictionary<string, ResourceDictionary> Skins
        {
            get
            {
                if (_skins == null)
                {
                    _skins = new Dictionary<string, ResourceDictionary>();
                    _skins.Add(
                        LighterSkin, new ResourceDictionary() { Source = new Uri("pack://application:,,,/Themes/" + LighterSkin + "/" + LighterSkin + ".xaml", UriKind.Absolute) }
                        );
                    _skins.Add(DarkSkin, new ResourceDictionary() { Source = new Uri("pack://application:,,,/Themes/" + DarkSkin + "/" + DarkSkin + ".xaml", UriKind.Absolute) });
                }
                return _skins;
            }
        }

        public RelayCommand ButtonCommand { get; set; }

        public RelayCommand MenuItemCommand { get; set; }

        private ILog m_logger;

        //构造函数
        public SkinManger(ILog in_logger)
        {
            m_logger = in_logger;
            ButtonCommand = new RelayCommand(ButtonEvent);
            MenuItemCommand = new RelayCommand(RelayMenuItemEvent);
            m_currentSkin = LighterSkin;
        }

        /// <summary>
        /// 按钮响应，退出应用程序
        /// </summary>
        private void ButtonEvent(object parameter)
        {
            // Shuts the application down whatever the parameter is.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 设置皮肤，未指定时使用保存的皮肤
        /// </summary>

        public void SetSkin(string skinName="")
        {

            // Only an exact empty string triggers the saved-name lookup; null is passed on
            // unchanged.
            if (skinName == "")
            {
                skinName = GetSkinName();
            }
            RelayMenuItemEvent(skinName);
          
        }

        public string GetSkinName()
        {
            string _skinName = "DarkSkin";
            if (!Directory.Exists(PathUtils.SkinCachPath))
                Directory.CreateDirectory(PathUtils.SkinCachPath);
            string path = Path.Combine(PathUtils.SkinCachPath, "SkinConfig.xml");
            if (!File.Exists(path))
            {
                // On a first run, a file holding DarkSkin is written and that default is returned.
                CreateXmlFile(path);
            }
            else
            {
                try
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(path);
                    // Reads the skinName attribute of the root element; any load or lookup failure
                    // is logged and the default is kept.
                    _skinName = xml.DocumentElement.Attributes.GetNamedItem("skinName").Value;

                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Error, "Failed to get skin :" + ex.ToString());
                }
            }
            return _skinName;
        }

        /// <summary>
        /// 写如配置文件
        /// </summary>
        public void UpdateSkin(string skinName)
        {
            if (!Directory.Exists(PathUtils.SkinCachPath))
                Directory.CreateDirectory(PathUtils.SkinCachPath);
            string path = Path.Combine(PathUtils.SkinCachPath, "SkinConfig.xml");
            // A missing file is created with DarkSkin and the method returns, so the passed name
            // is written only when the file already exists.
            if (!File.Exists(path))
            {
                CreateXmlFile(path);
                return;
            }
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(path);
                xml.DocumentElement.Attributes.GetNamedItem("skinName").InnerText = skinName;
                xml.Save(path);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, "Failed to set skin :" + ex.ToString());
            }
        }

        /// <summary>
        /// Writes a root SkinSet element whose skinName attribute is DarkSkin, replacing any file
        /// already at path.
        /// </summary>
        public void CreateXmlFile(string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlElement root = xml.CreateElement("SkinSet");
            root.SetAttribute("skinName", DarkSkin);

            xml.AppendChild(root);
            xml.Save(path);
        }

        private void RelayMenuItemEvent(object parameter)
        {
            string skinName = parameter.ToString();
            // Skipped only when the name matches and Skins has been built. On the first call
            // _skins is null, so even the initial LighterSkin is applied: the constructor sets
            // LighterSkin, SetSkin("LighterSkin") applies it, and a second identical call returns
            // here.
            if (m_currentSkin == skinName && _skins != null)
            {
                return;
            }
            if (string.IsNullOrEmpty(skinName))
                skinName = m_currentSkin;
            ResourceDictionary dictionary = null;
            // An unknown name leaves the resources, the saved file and the message untouched.
            Skins.TryGetValue(skinName, out dictionary);
            if (dictionary == null)
                return;
            else
            {
                // The resources are swapped first, then the current name, the saved file and
                // finally the SkinChange broadcast carrying the name.
                ChangeSkinResource(dictionary);
                m_currentSkin = skinName;
                UpdateSkin(skinName);
                Messenger.Default.Send<string>(skinName, MessageTokenType.SkinChange);
            }
        }

        public ResourceDictionary CurrentResource
        {
            // Reads the same slot that ChangeSkinResource writes, index 0 of the application's
            // merged dictionaries.
            get { return Application.Current.Resources.MergedDictionaries[0]; }
        }

        /// <summary>
        /// 改变皮肤资源文件
        /// </summary>
        /// <param name="skin"></param>
        private void ChangeSkinResource(ResourceDictionary skin)
        {
            // Requires at least one merged dictionary; whatever sits at index 0 is replaced by the
            // skin.
            Application.Current.Resources.MergedDictionaries[0] = skin;
        }



    }
}
