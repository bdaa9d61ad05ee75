using SelneTro.Config.theme;
using System;
using System.IO;

namespace SelneTro.GuideService.Interfaces
{
    /// <summary>
    /// Runs the guide's steps and remembers in the user config that it has been shown.
    /// </summary>
    public class GuideServiceStartup : IGuideService
    {
        #region fields
        private const string ShownKey = "UserGuideShown";
        /// <summary>Import, material, filter, play and export steps.</summary>
        private const int StepCount = 5;
        private readonly UserConfig _userConfig = new UserConfig();
        /// <summary>Current step (1-based); 0 when the guide is not showing.</summary>
        private int _step;
        /// <summary>The guide has been found due and has not started or closed yet.</summary>
        private bool _due;
        #endregion

        public int CurrentStep => _step;

        public event EventHandler StepChanged;

        public bool IsShowGuide()
        {
            return _step > 0;
        }

        /// <summary>
        /// True while the guide shows, and from the first ask after install until the guide
        /// starts or closes (the player asks first, while the first new project is made, and holds
        /// back its limit dialog; the main window then starts the guide). The first ask counts the
        /// guide as given.
        /// </summary>
        public bool CheckIsGuide()
        {
            if (_step > 0 || _due)
            {
                return true;
            }
            if (_userConfig.Get<bool>(ShownKey))
            {
                return false;
            }
            _userConfig.Set(ShownKey, true);
            return _due = true;
        }

        public void Start()
        {
            _due = false;
            _step = 1;
            StepChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Next()
        {
            if (_step == 0)
            {
                return;
            }
            if (++_step > StepCount)
            {
                Close();
                return;
            }
            StepChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            _due = false;
            _step = 0;
            _userConfig.Set(ShownKey, true);
            StepChanged?.Invoke(this, EventArgs.Empty);
        }

        public object GetCache(string key)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "Guide", key + ".png");
            return File.Exists(path) ? path : null;
        }
    }
}
