using System.Windows;

namespace AlbeLix.Bindings
{
    /// <summary>
    /// Mirrors Source and Target so two bindings that cannot be joined directly can be linked
    /// through this element in the tree.
    /// </summary>
    public class ExtendedBinding : FrameworkElement
    {
        /// <summary>
        /// Two-way with PropertyChanged updates, so every edit is pushed straight back to the bound
        /// source.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source",
            typeof(object),
            typeof(ExtendedBinding),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
            });

        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(
            "Target",
            typeof(object),
            typeof(ExtendedBinding),
            new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public object Target
        {
            get => GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == SourceProperty.Name)
            {
                // Reference comparison: boxed equal values still differ, but copying then sets an
                // equal value. The dependency system raises no change for an equal value, so the
                // two properties do not ping-pong.
                if (Source != Target)
                {
                    Target = Source;
                }
            }
            else if (e.Property.Name == TargetProperty.Name)
            {
                if (Source != Target)
                {
                    Source = Target;
                }
            }
        }
    }
}
