using System;
using System.Drawing;

namespace DorveDex
{
    /// <summary>
    /// Lays out the input window's thumbnails for the number of photos loaded: their size, the
    /// margins between them and above and below them, and whether they stand in one column or two.
    /// Sizes are at 96 dpi.
    /// </summary>
    class ImageInputController
    {
        /// <summary>
        /// The largest thumbnail: the width of the thumbnail column, at the 3:2 ratio of most photos.
        /// </summary>
        private static readonly Size MaxThumbnailSize = new Size(196, 131);

        /// <summary>
        /// Width a thumbnail's check box and its gaps add to the photo.
        /// </summary>
        private const int CheckBoxWidth = 50;

        /// <summary>
        /// Thumbnails lower than this in one column go into two columns.
        /// </summary>
        private const int MinThumbnailHeight = 60;

        /// <summary>
        /// Horizontal gap between the two columns.
        /// </summary>
        private const int ColumnMargin = 20;

        /// <summary>
        /// Room kept above the first thumbnail and below the last one of a column.
        /// </summary>
        public float hTopBottomMargin = 45;

        private readonly int thumbPanelHeight;
        private int numberOfImages;

        /// <param name="thumbPanelHeight">Height of the panel the thumbnails stand in.</param>
        public ImageInputController(int thumbPanelHeight)
        {
            this.thumbPanelHeight = thumbPanelHeight;
            NumberOfImages = 0;
        }

        /// <summary>
        /// The number of photos to lay out; setting it computes the layout again.
        /// </summary>
        public int NumberOfImages
        {
            get { return numberOfImages; }
            set
            {
                numberOfImages = value;
                Layout(Math.Max(1, value));
            }
        }

        public Size DisplayThumbnailSize { get; private set; }

        /// <summary>
        /// Width: the gap between the columns; height: the gap between two thumbnails of a column
        /// (22, or 12 for four photos and 8 for five, as the input window spaces them).
        /// </summary>
        public Size MarginBetweenThumbs { get; private set; }

        public int NumberOfColumns { get; private set; }

        public int NumberOfThumbsPerColumns { get; private set; }

        private void Layout(int count)
        {
            int margin = count >= 5 ? 8 : count == 4 ? 12 : 22;
            int room = thumbPanelHeight - 2 * (int)hTopBottomMargin;

            NumberOfColumns = 1;
            NumberOfThumbsPerColumns = count;
            int height = (room - margin * (count - 1)) / count;
            if (height < MinThumbnailHeight && count > 1)
            {
                NumberOfColumns = 2;
                NumberOfThumbsPerColumns = (count + 1) / 2;
                height = (room - margin * (NumberOfThumbsPerColumns - 1)) / NumberOfThumbsPerColumns;
                // Two thumbnails and the gap between them must fit the thumbnail column.
                int width = (Constants.ThumbnailPanelWidth - ColumnMargin) / 2 - CheckBoxWidth;
                height = Math.Min(height, width * MaxThumbnailSize.Height / MaxThumbnailSize.Width);
            }
            height = Math.Max(1, Math.Min(height, MaxThumbnailSize.Height));

            DisplayThumbnailSize = new Size(height * MaxThumbnailSize.Width / MaxThumbnailSize.Height, height);
            MarginBetweenThumbs = new Size(ColumnMargin, margin);
        }
    }
}
