/*
 * Holds the settings for writing a list of image files as a video: frame size, frame rate, output
 * name and a compression flag. The constructors turn off image loading and wrap each file name in
 * a PhotoImage. ProcessPhoto is empty, so running the processor does no encoding in these members.
 */
using System;
using System.Drawing;

namespace AldeFen.Processing
{
    public class VideoEncoder : PhotoProcessor
    {
		private Size encSize;
		private Double fps;
		private string videoFilename;
        private bool compress;

        public VideoEncoder()
            : base()
		{
			isIntegre = true;
			doLoadImages = false;
		}

        public VideoEncoder(string[] inputFileNames, Size encSize, double fps, string videoFilename)
            : this()
        {
			this.videoFilename = videoFilename;
			this.fps = fps;
			this.encSize = encSize;

            // Replaces InputPhotos with one PhotoImage per name; an empty array gives no inputs,
            // and a null array throws.
            SetInputImages(inputFileNames);

		}

        public void SetInputImages(string[] inputFileNames)
        {
            PhotoImage[] photos = new PhotoImage[inputFileNames.Length];
            for (int i = 0; i < inputFileNames.Length; i++)
                photos[i] = new PhotoImage(inputFileNames[i],false);

            InputPhotos = photos;
        }

		public Size OutputMovieSize
		{
			get 
			{
				return encSize;
			}
			set
			{
				encSize = value;
			}
		}
		
		public Double FramesPerSecond
		{
			get
			{
				return fps;
			}
			set
			{
				fps = value;
			}
		}
        public String OutputFileName
        {
			get
			{
				return videoFilename;
			}
			set
			{
				videoFilename = value;
			}

		}

        public bool CompressStream
        {
            get { return compress; }
            set { compress = value; }
        }
        
        protected override void ProcessPhoto()
		{
		}
    }
}
