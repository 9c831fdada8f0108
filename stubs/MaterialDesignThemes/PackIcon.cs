// Stand-in for MaterialDesignThemes' PackIcon (the package is not served here): draws a simple figure for each of the three kinds the program uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// This stub defines only three kinds, unlike MaterialDesignThemes, whose PackIconKind lists
    /// thousands of icons.
    /// </summary>
    public enum PackIconKind
    {
        ContentCopy,
        Pencil,
        Delete
    }

    public class PackIcon : Control
    {
        private static readonly Geometry ContentCopyFigure = Geometry.Parse("M4,2 H14 V4 H6 V16 H4 Z M8,6 H20 V22 H8 Z M10,8 V20 H18 V8 Z");
        private static readonly Geometry PencilFigure = Geometry.Parse("M3,17 L14,6 L18,10 L7,21 H3 Z M15,5 L17,3 L21,7 L19,9 Z");
        private static readonly Geometry DeleteFigure = Geometry.Parse("M9,3 H15 V4 H20 V6 H4 V4 H9 Z M6,7 H18 L17,21 H7 Z");

        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(PackIconKind.ContentCopy, OnKindChanged));

        private readonly Path figure = new Path { Stretch = Stretch.Uniform };

        public PackIcon()
        {
            Width = 16;
            Height = 16;
            figure.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("Foreground") { Source = this });
            AddVisualChild(figure);
            figure.Data = ContentCopyFigure;
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => figure;

        protected override Size MeasureOverride(Size constraint)
        {
            figure.Measure(constraint);
            return new Size(Width, Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            figure.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static void OnKindChanged(DependencyObject icon, DependencyPropertyChangedEventArgs e)
        {
            var kind = (PackIconKind)e.NewValue;
            ((PackIcon)icon).figure.Data = kind == PackIconKind.Pencil ? PencilFigure : kind == PackIconKind.Delete ? DeleteFigure : ContentCopyFigure;
        }
    }
}
