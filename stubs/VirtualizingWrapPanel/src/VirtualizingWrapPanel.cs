// Stands in for the third-party VirtualizingWrapPanel package (WpfToolkit.Controls): a wrap panel whose cells all
// have ItemSize, or the size ItemSizeProvider gives for each item. It lays every child out (no virtualization).
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    /// <summary>Gives the cell size of one item of the panel.</summary>
    public interface IItemSizeProvider
    {
        Size GetSizeForItem(object item);
    }

    public class VirtualizingWrapPanel : Panel
    {
        public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register("ItemSize", typeof(Size),
            typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ItemSizeProviderProperty = DependencyProperty.Register("ItemSizeProvider",
            typeof(IItemSizeProvider), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty OrientationProperty = StackPanel.OrientationProperty.AddOwner(typeof(VirtualizingWrapPanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Size ItemSize
        {
            get { return (Size)GetValue(ItemSizeProperty); }
            set { SetValue(ItemSizeProperty, value); }
        }

        public IItemSizeProvider ItemSizeProvider
        {
            get { return (IItemSizeProvider)GetValue(ItemSizeProviderProperty); }
            set { SetValue(ItemSizeProviderProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private Size CellSize(UIElement child)
        {
            if (ItemSizeProvider != null)
                return ItemSizeProvider.GetSizeForItem((child as FrameworkElement)?.DataContext);
            if (!ItemSize.IsEmpty)
                return ItemSize;
            child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return child.DesiredSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return Layout(availableSize, false);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Layout(finalSize, true);
            return finalSize;
        }

        /// <summary>Flows cells along the orientation, starting a new line where the next cell does not fit.</summary>
        private Size Layout(Size available, bool arrange)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double limit = horizontal ? available.Width : available.Height;
            double along = 0, across = 0, lineThickness = 0, extentAlong = 0;
            foreach (UIElement child in InternalChildren)
            {
                Size cell = CellSize(child);
                double cellAlong = horizontal ? cell.Width : cell.Height;
                double cellAcross = horizontal ? cell.Height : cell.Width;
                // Cells sit edge to edge with no gap, because this stub has no spacing mode, while
                // the package's panel by default spreads a line's leftover space evenly between
                // its items.
                if (along > 0 && along + cellAlong > limit)
                {
                    across += lineThickness;
                    along = 0;
                    lineThickness = 0;
                }
                if (arrange)
                    child.Arrange(horizontal ? new Rect(along, across, cell.Width, cell.Height) : new Rect(across, along, cell.Width, cell.Height));
                else
                    child.Measure(cell);
                along += cellAlong;
                extentAlong = Math.Max(extentAlong, along);
                lineThickness = Math.Max(lineThickness, cellAcross);
            }
            across += lineThickness;
            return horizontal ? new Size(extentAlong, across) : new Size(across, extentAlong);
        }
    }
}
