/*
 * Lets XAML attach a list of DataPipe objects to any element. Each pipe copies its Source value
 * into Target whenever Source changes, so a binding on Source can feed whatever Target is bound
 * to.
 */
using System.Windows;
using System.Windows.Markup;

namespace SelneTro.StoryTimelinePT.Controls.Common
{
    public class DataPiping
    {
        // Using a DependencyProperty as the backing store for DataPipes.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataPipesProperty =
            DependencyProperty.RegisterAttached("DataPipes", typeof(DataPipeCollection), typeof(DataPiping), new UIPropertyMetadata(null));

        /// <summary>
        /// Setter and getter for the attached DataPipes property.
        /// </summary>
        public static void SetDataPipes(DependencyObject o, DataPipeCollection value)
        {
            o.SetValue(DataPiping.DataPipesProperty, value);
        }

        public static DataPipeCollection GetDataPipes(DependencyObject o)
        {
            return (DataPipeCollection)o.GetValue(DataPiping.DataPipesProperty);
        }
    }

    public class DataPipeCollection : FreezableCollection<DataPipe> {}
    /// <summary>
    /// CreateInstanceCore lets Freezable make new instances when it clones a pipe.
    /// </summary>
    public class DataPipe : Freezable
    {
        public static readonly DependencyProperty SourceProperty =
                DependencyProperty.Register("Source", typeof(object), typeof(DataPipe), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DataPipe.OnSourceChanged)));
        /// <summary>
        /// Has no callback; only OnSourceChanged writes it.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
                DependencyProperty.Register("Target", typeof(object), typeof(DataPipe), new FrameworkPropertyMetadata());
        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataPipe)d).OnSourceChanged(e);
        }

        /// <summary>
        /// Runs only when Source really changes, so Target stays null until a first value arrives.
        /// </summary>
        protected virtual void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            this.Target = e.NewValue;
        }

        public object Target
        {
            get { return GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        protected override Freezable CreateInstanceCore()
        {
            return new DataPipe();
        }
    }
}
