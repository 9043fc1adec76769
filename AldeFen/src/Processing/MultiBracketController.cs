/*
 * Groups a list of photo files into bracketed sets, builds a low-resolution HDR preview for each
 * set on a BackgroundWorker, and lets a caller step through the results. The constructor loads
 * photo descriptors and splits them by a fixed set size, as one whole set, or through
 * BracketedSetFinder. StartMultiBracketProcess copies options from a model HdrGenerator and starts
 * DoHdrGeneration. For each set, the worker downsamples the photos to about 2.7 megapixels, runs
 * the generator, and stores the HDR image and the per-image buffer in a BracketedSet backed by
 * temporary files. Navigation methods move curSetIdx over these sets, and BracketedSet keeps
 * in-memory copies in a static cache that CleanCachedMemory empties.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Utils;

namespace AldeFen.Processing
{
	public class MultiBracketController : IDisposable
	{
		#region Internal Bracketed set class
		/// <summary>
		/// Holds one set's preview results as files in tempFileFolder and reloads them on demand;
		/// the in-memory copies are what the shared cache tracks.
		/// </summary>
		public class BracketedSet
		{
			/// <summary>
			/// These are shared by every instance: cachedSets lists each set that currently holds
			/// an in-memory copy, so CleanCachedMemory can free all of them at once.
			/// </summary>
			static HashSet<BracketedSet> cachedSets = new HashSet<BracketedSet>();
			static object syncRoot = new object();
			
			public XmpSettings CurrentSettings { get; set; }

			string tempFileFolder;
			string tempHdrFile;
			string tempBigBufferFile;
			PhotoImage cachedHdrPreview;
			PBuffer cachedPreviewBigBuffer;

			public bool HasBeenLoaded { get; set; }
			public Size PreviewSize { get; set; }
			public int NumberOfImages { get; set; }
			public float[] DeltaT { get; set; }

			/// <summary>
			/// Returns the cached image when there is one. Otherwise it rebuilds a 3-sample, 32-bit
			/// image of PreviewSize from tempHdrFile and registers this set in cachedSets. Returns
			/// null when nothing has been written yet.
			/// </summary>
			public PhotoImage HdrPreview
			{
				get 
				{
					// Avoid other threads deleting the file we need in the meantime
					lock (syncRoot)
					{
						if (cachedHdrPreview != null)
							return cachedHdrPreview;
					}

					if (tempHdrFile == null)
						return null;
					else
					{
						PhotoImage img = new PhotoImage(PreviewSize.Width, PreviewSize.Height, /*3, 3x32 bits*/ 3, 32);
						img.ImageBuffer = InteropWrapper.ReadTemporaryBytes(tempHdrFile);

						// Avoid other threads deleting the file we need in the meantime
						lock (syncRoot)
						{
							cachedHdrPreview = img;

							if (!cachedSets.Contains(this))
								cachedSets.Add(this);
						}

						return img;
					}
				}
				// A null value is ignored and keeps the previous file. Otherwise the setter only
				// writes a new temp file and records PreviewSize, and leaves any cached copy as it
				// is.
				set
				{
					if (value == null)
						return;

					PreviewSize = value.Size;

					tempHdrFile = WriteBufferToDisk(value.ImageBuffer);
				}
			}

			/// <summary>
			/// Uses the same file-backed lazy loading as HdrPreview, for the set's buffer of all
			/// images laid back to back; returns null when nothing has been written.
			/// </summary>
			public PBuffer PreviewBigBuffer
			{
				get
				{
					// Avoid other threads deleting the file we need in the meantime
					lock (syncRoot)
					{
						if (cachedPreviewBigBuffer != null)
							return cachedPreviewBigBuffer;
					}

					if (tempBigBufferFile == null)
						return null;
					else
					{
						PBuffer buf = InteropWrapper.ReadTemporaryBytes(tempBigBufferFile);

						// Avoid other threads deleting the file we need in the meantime
						lock (syncRoot)
						{
							cachedPreviewBigBuffer = buf;

							if (!cachedSets.Contains(this))
								cachedSets.Add(this);
						}

						return buf;
					}
				}
				set
				{
					if (value == null)
						return;

					tempBigBufferFile = WriteBufferToDisk(value);
				}
			}

			/// <summary>
			/// Downsamples each of the NumberOfImages 8-bit, 3-sample images in PreviewBigBuffer to
			/// the given size, into a new buffer with the same back-to-back layout. Each source
			/// image is taken to have HdrPreview's dimensions. For example, a 2012x1341 preview
			/// takes 2012*3*1341 = 8,094,276 bytes, so image i starts at i times that.
			/// </summary>
			public PBuffer GetResizedPreviewBigBuffer(Size size)
			{
				// Get preview params
				int previewWidth = HdrPreview.Width;
				int previewHeight = HdrPreview.Height;
				int srcSamples = 3;
				int srcBits = 8; 

				long LDR1PreviewSize = (long)previewWidth * srcSamples * previewHeight * (srcBits >> 3);
				long LDR1ResizedSize = size.Width * srcSamples * size.Height;
				
				int retCode = 0;
				int i = 0;

				long readPos = 0L;
				long writePos = 0L;

				// Generate data for resized big buffer
				PBuffer resizedBigBuffer = MemoryManager.AllocMem(LDR1ResizedSize * NumberOfImages, false);

				for (i = 0; i < NumberOfImages; i++)
				{
					readPos = i * LDR1PreviewSize;
					writePos = i * LDR1ResizedSize;

					retCode = InteropPM.pm_downsample(previewWidth, previewHeight, previewWidth * srcSamples,
					                                  size.Width, size.Height, size.Width * srcSamples,
					                                  srcSamples, srcBits,
					                                  PreviewBigBuffer, readPos,
					                                  resizedBigBuffer, writePos);
				}

				return resizedBigBuffer;
			}

			/// <summary>
			/// Returns the path of the temp file the buffer was written to, inside this set's
			/// folder.
			/// </summary>
			private string WriteBufferToDisk(PBuffer buf2Write)
			{
				return InteropWrapper.WriteTemporaryBytes(buf2Write, buf2Write.Length, tempFileFolder);
			}

			/// <summary>
			/// Both buffers are written to disk before HasBeenLoaded is set; YieldToNextSetIndex
			/// polls that flag.
			/// </summary>
			public void SetCurrentSet(int nbImages, PhotoImage hdrImage, PBuffer bigBuffer, float[] deltaT)
			{
				HdrPreview = hdrImage;
				PreviewBigBuffer = bigBuffer;

				NumberOfImages = nbImages;
				
				DeltaT = deltaT;

				HasBeenLoaded = true;
			}

			public BracketedSet(string tempFilesFolderRoot)
			{
				tempFileFolder = tempFilesFolderRoot;
			}

			public BracketedSet(string tempFilesFolderRoot, int nbImages, PhotoImage hdrImage, PBuffer bigBuffer, float[] deltaT)
				: this(tempFilesFolderRoot)
			{
				SetCurrentSet(nbImages, hdrImage, bigBuffer, deltaT);
			}

			/// <summary>
			/// Disposes only the in-memory copies; the temp files stay, so the getters can reload
			/// them later.
			/// </summary>
			public void CleanUsedMemory()
			{
				if (cachedHdrPreview != null)
				{
					cachedHdrPreview.Dispose();
					cachedHdrPreview = null;
				}

				if (cachedPreviewBigBuffer != null)
				{
					cachedPreviewBigBuffer.Dispose();
					cachedPreviewBigBuffer = null;
				}
			}

			/// <summary>
			/// Uses the same lock as the getters, so no getter registers a new copy while the list
			/// is being emptied.
			/// </summary>
			public static void CleanCachedMemory()
			{
				lock (syncRoot)
				{
					foreach (BracketedSet set in cachedSets)
						set.CleanUsedMemory();

					cachedSets.Clear();
				}
			}
		}
		#endregion

		#region Public events
		/// <summary>
		/// These events are raised from the worker thread in DoHdrGeneration with null event
		/// arguments.
		/// </summary>
		public event EventHandler OneHdrGenerationDone;
		public event EventHandler HdrGenerationFinished;
		public event EventHandler OneHdrGenerationFailed;
		#endregion

		#region Public Options
		/// <summary>
		/// Defaults for set detection: a maximum time difference of 2.0 for normal and for RAW
		/// shots, 3 to 11 images per set, and even counts allowed. In GetBatchPreviewableSets, a
		/// NumberOfImagesPerSet above 1 is a fixed chunk size, 0 gives one set of all photos, and
		/// any other value uses set detection.
		/// </summary>
		public class BatchProcessingOptions
		{
			float maxTimeDifference = 2.0f;
			float maxTimeDifferenceRAW = 2.0f;
			int minImages = 3;
			int maxImages = 11;
			bool allowEvenSets = true;

			public int NumberOfImagesPerSet { get; set; }
			public float MaxTimeDifference
			{
				get { return maxTimeDifference; }
				set { maxTimeDifference = value; }
			}

			public float MaxTimeDifferenceRAW
			{
				get { return maxTimeDifferenceRAW; }
				set { maxTimeDifferenceRAW = value; }
			}

			public int MinImages
			{
				get { return minImages; }
				set { minImages = value; }
			}

			public int MaxImages
			{
				get { return maxImages; }
				set { maxImages = value; }
			}

			public bool AllowEvenSets
			{
				get { return allowEvenSets; }
				set { allowEvenSets = value; }
			}
		}
		#endregion

		#region Cache and state
		BackgroundWorker generatorWorker = null;

		HdrGenerator setGenerator = null;
		HdrGenerator modelGenerator = null;

		List<BracketedSet> sets = null;
		PhotoImage[] allInputPhotos = null;
		string[] photoNames = null;
		
		/// <summary>
		/// The worker thread fills this with one entry per successfully generated set, so its
		/// indices skip failed sets. It is read through ResultPhotos and GetHdrImageForIndex.
		/// </summary>
		volatile List<PhotoImage> resultPhotos = null;

		string tempFileRootFolder = null;
		const string PrefixTempFile = "pmpBatchPreview";

		/// <summary>
		/// Index into sets, moved only by the navigation methods below.
		/// </summary>
		int curSetIdx = 0;

		public volatile bool HasResults = false;
		#endregion

		#region Public properties

		public PhotoImage[][] Images2Batch { get; set; }
		public HdrGenerator FirstSetGenerator { get; set; }
		public List<string> BracketErrors { get; set; }
		public int CurrentSetIndex { get { return curSetIdx; } }
		public int TotalNumberOfImages { get; set; }
		public bool StartedFromBatch { get; set; }
		public List<string> AllPhotoFileNames { get; set; }

		/// <summary>
		/// Skips sets without settings, so positions in the returned list need not match set
		/// indices.
		/// </summary>
		public List<XmpSettings> AllCurrentSettings
		{
			get 
			{
				List<XmpSettings> settings = new List<XmpSettings>(sets.Count);

				foreach (var set in sets)
					if (set != null && set.CurrentSettings != null)
						settings.Add(set.CurrentSettings);

				return settings;
			}
		}

		#endregion

		#region Which Index

		/// <summary>
		/// Compares against TotalNumberOfImages, which the constructor sets to the number of sets
		/// and the worker decrements for each failed set; with 4 sets, index 3 has no next set.
		/// </summary>
		public bool HasNextSet
		{
			get { return curSetIdx < TotalNumberOfImages - 1; }
		}

		public bool HasPreviousSet
		{
			get { return curSetIdx > 0; }
		}

		/// <summary>
		/// Sleeps 1 ms at a time until the worker has loaded the next set, then advances. Unlike
		/// GoToNextSetIndex, it leaves the static cache untouched.
		/// </summary>
		public bool YieldToNextSetIndex()
		{
			if (!HasNextSet)
				return false;

			// Wait for it to be available :)
			int i = curSetIdx + 1;
			while (HasNextSet && !sets[i].HasBeenLoaded)
				System.Threading.Thread.Sleep(1);

			// Someone may have reset us in the meantime, check it again
			if (!HasNextSet)
				return false;

			curSetIdx++;
			return true;
		}

		/// <summary>
		/// Frees every cached preview first, even when the index does not move.
		/// </summary>
		public bool GoToNextSetIndex()
		{
			BracketedSet.CleanCachedMemory();

			if (!HasNextSet)
				return false;

			curSetIdx++;
			return true;
		}

		public bool GoToPreviousSetIndex()
		{
			BracketedSet.CleanCachedMemory();

			if (!HasPreviousSet)
				return false;

			curSetIdx--;
			return true;
		}

		public void ResetIndex()
		{
			curSetIdx = 0;
		}
		#endregion
		
		/// <summary>
		/// Frees the in-memory copies of every set; the temp files remain.
		/// </summary>
		public void ClearCache()
		{
			if (sets == null)
				return;

			foreach (BracketedSet bs in sets)
			{
				if (bs != null)
					bs.CleanUsedMemory();
			}
		}

		/// <summary>
		/// Indexes resultPhotos, which holds only successful sets.
		/// </summary>
		public PhotoImage GetHdrImageForIndex(int setIdx)
		{
			return resultPhotos[setIdx];
		}

		public PhotoImage GetCurrentHdrImage()
		{
			return GetCurrentBracketedSet().HdrPreview;
		}

		public PBuffer GetCurrentBigBuffer()
		{
			BracketedSet curSet = GetCurrentBracketedSet();

			PBuffer buf = curSet.PreviewBigBuffer;

			return buf;
		}

		public BracketedSet GetBracketedSetForIndex(int setIdx)
		{
			return sets[setIdx];
		}

		public BracketedSet GetCurrentBracketedSet()
		{
			return GetBracketedSetForIndex(curSetIdx);
		}
		#region Public Properties
		/// <summary>
		/// Returns a copy, or an empty array before generation has started.
		/// </summary>
		public PhotoImage[] ResultPhotos
		{
			get
			{
				if (resultPhotos != null)
					return resultPhotos.ToArray();
				else
					return new PhotoImage[0];
			}
		}
		#endregion
	

		#region Properties for Single Run

		public bool ProcessAsBatch { get; set; }

		/// <summary>
		/// True only when more than one set was found; a single set or none does not count.
		/// </summary>
		public bool IsBatchable
		{
			get { return Images2Batch != null && Images2Batch.Length > 1; }
		}

		public int NUmberOfBrackets
		{
			get
			{
				if (Images2Batch == null)
					return 0;

				return Images2Batch.Length;
			}
		}

		/// <summary>
		/// Without sets, this falls back to the file names given to the constructor; otherwise it
		/// returns the file names of the first set.
		/// </summary>
		public string[] FirstBracketNames
		{
			get
			{
				if (Images2Batch == null)
					return photoNames;

				if (Images2Batch.Length == 0 || Images2Batch[0] == null)
					return null;

				var names = new string[Images2Batch[0].Length];
				for (int nameIdx = 0; nameIdx < Images2Batch[0].Length; nameIdx++)
				{
					names[nameIdx] = Images2Batch[0][nameIdx].FileName;
				}

				return names;
			}
		}

		public int NumberOfPhotos
		{
			get 
			{
				int nb = 0;

				if (Images2Batch != null)
				{
					foreach (PhotoImage[] arr in Images2Batch)
					{
						if (arr != null)
							nb += arr.Length;
					}
				}

				return nb;
			}
		}

		public object AssociatedTag { get; set; }

		public bool DoDeghosting { get; set; }
		public bool DoReduceNoise { get; set; }
		public bool DoReduceCA { get; set; }
		public string GhostMaskFile { get; set; }
		public BatchProcessingOptions BatchOptions { get; set; }
		#endregion

		/// <summary>
		/// A non-null batchOptions marks the run as started from batch. Descriptors that fail to
		/// construct are logged and left null, and the set-building code later checks for those
		/// nulls.
		/// </summary>
		public MultiBracketController(string[] photoFileNames, BatchProcessingOptions batchOptions)
		{
			StartedFromBatch = batchOptions != null;

			if (batchOptions == null)
				batchOptions = new BatchProcessingOptions();

			BatchOptions = batchOptions;

			photoNames = photoFileNames;

			// Try to load all of them
			allInputPhotos = new PhotoImage[photoFileNames.Length];
			for (int i = 0; i < photoFileNames.Length; i++)
			{
				try
				{
					allInputPhotos[i] = new PhotoImage(photoFileNames[i], false);
				}
				catch (System.Exception e)
				{
					MiscUtils.TraceMsg("Couldn't load image '{0}' because of: {1}", photoFileNames[i], e);
					allInputPhotos[i] = null;
				}
			}

			// Find Exif-styled sets
			Images2Batch = GetBatchPreviewableSets(allInputPhotos);

			// Create list of all input image filenames
			if (IsBatchable)
			{
				// TotalNumberOfImages and AllPhotoFileNames are set only when more than one set
				// was found.
				TotalNumberOfImages = this.Images2Batch.Length;

				List<string> filenames = new List<string>(photoFileNames.Length);

				foreach (PhotoImage[] arr in Images2Batch)
				{
					foreach (PhotoImage p in arr)
					{
						if (p != null)
							filenames.Add(p.FileName);
					}
				}

				AllPhotoFileNames = new List<string>(filenames.ToArray());
			}
		}

		/// <summary>
		/// Needs modelGenerator to be set. Alignment options are always copied; ghosting and noise
		/// options are copied only when DoDeghosting or DoReduceNoise is on, and are forced off
		/// otherwise. Each call creates a new generator, which CloneFirstGenerator relies on.
		/// </summary>
		public void InitGenerator()
		{
			setGenerator = new HdrGenerator();
			setGenerator.Name = "SingleSetHdrGenerator";
			setGenerator.AlignImages = modelGenerator.AlignImages;
			setGenerator.AlignmentType = modelGenerator.AlignmentType;
			setGenerator.AlignmentCrop = modelGenerator.AlignmentCrop;

			if (DoDeghosting)
			{
				setGenerator.GhostingType = modelGenerator.GhostingType;
				setGenerator.GhostingStrength = modelGenerator.GhostingStrength;
			}
			else
				setGenerator.GhostingType = EGhostingType.NoGhostReduction;

			if (DoReduceNoise)
			{
				setGenerator.ReduceNoise = modelGenerator.ReduceNoise;
				setGenerator.NoiseReductionStrength = modelGenerator.NoiseReductionStrength;
			}
			else
				setGenerator.ReduceNoise = ENoiseReductionType.NoNoiseReduction;

			setGenerator.ReduceChromaticAberrations = DoReduceCA;
			setGenerator.IsPreview = true;
		}

		/// <summary>
		/// modelProcessor must be an HdrGenerator; otherwise the as cast yields null and
		/// InitGenerator throws when it reads it. Returns as soon as the worker has started.
		/// </summary>
		public void StartMultiBracketProcess(PhotoProcessor modelProcessor)
		{
			this.modelGenerator = modelProcessor as HdrGenerator;

			InitGenerator();

			StartBackgroundGeneration();
		}

		private void StartBackgroundGeneration()
		{
			generatorWorker = new BackgroundWorker();
			generatorWorker.DoWork += new DoWorkEventHandler(DoHdrGeneration);
			
			generatorWorker.RunWorkerAsync();
		}

		/// <summary>
		/// For example, 6000x4000 is 24 MP; sqrt(24/2.7) ≈ 2.981, which gives 2012x1341 after
		/// ToSize truncates. Below the target the factor is under 1 and the size grows.
		/// </summary>
		private Size GetSizeForMegaPixels(Size fullSize, float targetMegaPixels)
		{
			float origMP = fullSize.Width * fullSize.Height / 1000000.0f;
			float zoomFactor = (float)Math.Sqrt(origMP / targetMegaPixels);

			Size resized = new SizeF(fullSize.Width / zoomFactor, fullSize.Height / zoomFactor).ToSize();

			return resized;
		}

		/// <summary>
		/// Runs on the worker thread. It creates one placeholder BracketedSet per set up front so
		/// YieldToNextSetIndex can poll them by index. Each success fills slot setsProcessed, so
		/// the loaded sets stay contiguous from index 0.
		/// </summary>
		private void DoHdrGeneration(object sender, DoWorkEventArgs e)
		{
			// Create Temporary file folder
			tempFileRootFolder = System.IO.Path.Combine(Path.GetTempPath(), PrefixTempFile + Path.GetRandomFileName());
			// A uniquely named folder under the system temp path holds every set's files; it is
			// passed to RegistryAccess.AddTemporaryFile, and Dispose deletes it.
			Directory.CreateDirectory(tempFileRootFolder);
			RegistryAccess.AddTemporaryFile(tempFileRootFolder);

			// Initialize Sets
			resultPhotos = new List<PhotoImage>(this.Images2Batch.Length);
			sets = new List<BracketedSet>(this.Images2Batch.Length);
			for(int i = 0; i < this.Images2Batch.Length; i++)
			{
				sets.Add(new BracketedSet(tempFileRootFolder));
			}

			BracketErrors = new List<string>(this.Images2Batch.Length);

			int setsProcessed = 0;

			foreach (PhotoImage[] arr in Images2Batch)
			{
				List<PhotoImage> resizedSet = new List<PhotoImage>(arr.Length);

				bool bAddError = false;

				try
				{
					// A photo that couldn't be read is a null entry: its set can't be processed.
					if (Array.IndexOf(arr, null) >= 0)
						throw new IOException(LocalText.TextMsgBatchErrload);

					// The target size is taken from the first photo and used for every photo of
					// the set.
					Size OriginalSize = arr[0].Size;
					Size resized = GetSizeForMegaPixels(OriginalSize, 2.7f);
					// Resizes only when both dimensions shrink, that is, when the first photo is
					// above 2.7 megapixels; smaller sets are loaded at full quality and passed on
					// as they are.
					bool bHasBeenResized = resized.Width < OriginalSize.Width && resized.Height < OriginalSize.Height;

					// Cache current set
					float currentSetZoomFactor = 0.0f;
					bool bIsSetRaw = false;

					for (int i = 0; i < arr.Length; i++)
					{
						PhotoImage p = arr[i];

						PhotoImage resizedPhoto = null;

						if (bHasBeenResized)
						{
							// Create descriptor
							PhotoImage resizedImg = new PhotoImage(p);
							resizedImg.BitsPerSample = 8;
							resizedImg.Size = resized;

							// Get/Load buffer
							if (p.IsRaw)
							{
								bIsSetRaw = true;
								// The first RAW image's RawColorScalingNoHL becomes the factor
								// later passed to EnhanceRawConvertedImage for the whole set.
								if (i == 0)
								{
									currentSetZoomFactor = p.RawColorScalingNoHL;
								}

								p.ImageBuffer = p.GetRawBuffer(true, 22);

								// Unflip :)
								if (p.Flip == 5 || p.Flip == 6)
								{
									// Flip 5 rotates by 270 and flip 6 by 90; width and height are
									// swapped only when the rotation returns a buffer.
									int angle = p.Flip == 5 ? 270 : 90;
									PBuffer dstData = InteropWrapper.GetRotatedLdr(p, angle);

									if (dstData != null)
									{
										int buf = p.Width;
										p.Width = p.Height;
										p.Height = buf;

										p.ImageBuffer.Dispose();
										p.ImageBuffer = dstData;
									}
								}

								resizedImg.ImageFormat = EImageFormatType.RawImage;
							}
							else
							{
								p.LoadBuffer(true);
								// The thumbnail is 8-bit, so 16-bit photos are reduced first.
								if (p.BitsPerSample == 16)
									p.ReduceBitDepth();
							}

							// Check if we have invert dimensions ...
							if(!((p.Width > p.Height) == (resized.Width > resized.Height)))
							{
								// This makes the target orientation match the photo's; a 2012x1341
								// target becomes 1341x2012 for a portrait photo. resized is
								// declared outside this loop, so the swap carries over to the
								// set's later photos.
								int buf = resized.Width;
								resized.Width = resized.Height;
								resized.Height = buf;

								resizedImg.Size = resized;
							}

							// Calculate resized scanline length
							int dstRS = resizedImg.Width * resizedImg.SamplesPerPixel;
							int srcRS = p.RowStride;

							long resizedImageSize = dstRS * resizedImg.Height;
							
							// Allocate requested buffer for thumbnail
							PBuffer resizedData = MemoryManager.AllocMem(typeof(byte), resizedImageSize, true);
							resizedData.SetByte(0, 168);

							InteropPM.pm_downsample(p.Width, p.Height, srcRS,
							                        resized.Width, resized.Height, 
							                        dstRS, p.SamplesPerPixel, p.BitsPerSample,
							                        p.ImageBuffer, 0,
							                        resizedData, 0);
							
							// Remove original buffer
							p.RemoveBuffer();
							
							resizedImg.ImageBuffer = resizedData;

							// Restore exif, when will it be integrated with the InteropWrapper?
							int[] newExifBuffer = new int[p.ExifBuffer.Length];
							p.ExifBuffer.CopyTo(newExifBuffer, 0);
							resizedImg.ExifBuffer = newExifBuffer;

							resizedImg.FileName = p.ShortFileName;	// debug
							resizedPhoto = resizedImg;
						}
						else
						{
							// Load full quality
							p.LoadBuffer(true);

							resizedPhoto = p;
						}

						// Add new photo to temp list
						resizedSet.Add(resizedPhoto);
					}

					// Define settings
					setGenerator.DisposeInput = true;
					setGenerator.DisposeOutput = false;

					// The previous set's inputs and low-resolution buffer are disposed before the
					// new inputs are assigned.
					if (setGenerator.InputPhotos != null)
						foreach (var img in setGenerator.InputPhotos)
							img.Dispose();

					if(setGenerator.LowResInputPhotosBuffer != null)
						setGenerator.LowResInputPhotosBuffer.Dispose();

					setGenerator.InputPhotos = resizedSet.ToArray();

					if (setGenerator.GhostingType == EGhostingType.ImportGhostMapFile)
						setGenerator.GhostingMaskFile = GhostMaskFile;

					// Any exception from here onward goes to the catch below and marks the set as
					// failed.
					setGenerator.CheckIntegrity();

					// Process current set		
					bool bSuccessGenerating = setGenerator.ExecuteProcess();

					if (bSuccessGenerating)
					{
						// Save current result, with its own reference: the generator's is disposed below
						resultPhotos.Add(setGenerator.OutputPhoto.GetNewRef());

						// Read Big Buffer
                        setGenerator.ReadBigBufferFromDisk();

						// Cache Delta Ts
						float[] deltaT = setGenerator.GetDelta();

						if (bIsSetRaw)
						{
							// Every image from sorted position nbOfImages/2 onward is enhanced;
							// for a single image the start is 1, so nothing is enhanced. With 5
							// images, sorted positions 2, 3 and 4 are enhanced. An image's offset
							// is its bounded size times its original index, since the images lie
							// back to back in InputPhotosBuffer.
							int nbOfImages = setGenerator.InputPhotos.Length;

							// Sort increasingly by delta T
							float[] dT = new float[deltaT.Length];
							for (int i = 0; i < deltaT.Length; i++)
								dT[i] = deltaT[i];

							int[] sortIndexes = new int[nbOfImages];
							InteropPM.fClassementCroissant(nbOfImages, dT, sortIndexes);

							// Remove half of the images
							// Keep a minimum of 1 image contributing to the process
							for (int i = nbOfImages / 2 > 0 ? nbOfImages / 2 : 1; i < nbOfImages; i++)
							{
								PhotoImage img2process = setGenerator.InputPhotos[sortIndexes[i]];

								// Get offset to image in big buffer
								long imgBufOffset = img2process.GetBoundedImageBufferSize();

								// Apply enhancement scaling
								InteropWrapper.EnhanceRawConvertedImage(RegistryAccess.NumberOfProcessorsToUse, img2process.Width, img2process.Height,
								                                        img2process.Width * img2process.SamplesPerPixel, img2process.BitsPerSample,
																		currentSetZoomFactor, 2f,
                                                                        setGenerator.InputPhotosBuffer, imgBufOffset * sortIndexes[i]);
							}
						}

						// Init new set						
						sets[setsProcessed].SetCurrentSet(arr.Length, setGenerator.OutputPhoto, setGenerator.InputPhotosBuffer, deltaT);

						// Dispose of composition stuff
						if (this.FirstSetGenerator != null)
						{
							// SetCurrentSet has already written the output to a temp file. For the
							// first successful set, the output stays alive because
							// CloneFirstGenerator then keeps this generator as FirstSetGenerator.
							setGenerator.OutputPhoto.Dispose();
							setGenerator.OutputPhoto = null;
						}

						// Get ready if we are huge ...
						setGenerator.InputPhotosBuffer.Dispose();
						setGenerator.InputPhotosBuffer = null;						

						// Advance in sets processed
						setsProcessed++;

						// HasResults is set on the first success and never reset.
						HasResults = true;
						if (OneHdrGenerationDone != null)
							OneHdrGenerationDone(this, null);
					}
					else
					{
						// This way, last worked
						BracketErrors.Add("Error processing");

						// Drops one placeholder from the end of the list; setsProcessed does not
						// advance, so the next success fills the same slot.
						sets.RemoveAt(sets.Count - 1);

						bAddError = true;
					}
				}
				catch(Exception exc)
				{
					// The set is named by its first photo; an unreadable one by its name among those given.
					BracketErrors.Add(string.Format(LocalText.TextBatchPreviewErrorProcessingSet,
					                                arr[0] != null ? arr[0].ShortFileName
					                                               : FileUtils.GetFileOnly(photoNames[Array.IndexOf(Images2Batch, arr) * arr.Length]),
					                                exc.Message));

					// The fallback name indexes photoNames by set position times set size; for
					// example, the third set of three photos uses photoNames[6].
					bAddError = true;
				}

				if (bAddError)
				{
					// Each failed set lowers TotalNumberOfImages, so HasNextSet stops earlier, and
					// its photos leave AllPhotoFileNames.
					TotalNumberOfImages--;

					foreach (PhotoImage p in arr)
						if (p != null)
							AllPhotoFileNames.Remove(p.FileName);

					if (OneHdrGenerationFailed != null)
						OneHdrGenerationFailed(this, null);
				}
				else
				{
					// Only the first successful set's generator is kept; later sets use the fresh
					// one that InitGenerator creates.
					if (FirstSetGenerator == null)
					{
						CloneFirstGenerator();
					}
				}
			}

			if (HdrGenerationFinished != null)
				HdrGenerationFinished(this, null);
		}

		/// <summary>
		/// Keeps the current generator, with its output photo, and replaces it with a new one for
		/// the following sets.
		/// </summary>
		private void CloneFirstGenerator()
		{
			FirstSetGenerator = setGenerator;
			InitGenerator();
		}

		public PhotoImage[][] GetBatchPreviewableSets(PhotoImage[] photos)
		{
			// Auto-detected runs need at least six photos, all loaded and all with Exif data;
			// otherwise this returns null, and the controller is not batchable.
			if (!StartedFromBatch)
			{
				// This was auto-detected
				if (photos.Length < 6)
					return null;

				// All photos need exif
				foreach (PhotoImage p in photos)
					if (p == null || p.ExifBuffer == null)
						return null;
			}
			else
			{
				// Force arrangement to be photos.Length / n

				if (BatchOptions.NumberOfImagesPerSet > 1)
				{
					// 10 photos with size 3 give four arrays. The last holds photo 9 and two null
					// cells, which DoHdrGeneration reports as an unreadable set.
					int size = BatchOptions.NumberOfImagesPerSet;

					// Number of arrays
					int numArrays = photos.Length / size;
					if (photos.Length % size > 0)
						numArrays++;

					PhotoImage[][] arr = new PhotoImage[numArrays][];

					for (int i = 0; i < photos.Length; i++)
					{
						int arrIdx = i / size;
						int cellIdx = i % size;

						if (cellIdx == 0)
							arr[arrIdx] = new PhotoImage[size];

						arr[arrIdx][cellIdx] = photos[i];
					}

					return arr;
				}
				else if (BatchOptions.NumberOfImagesPerSet == 0)
				{
					// Yield the full set
					PhotoImage[][] arr = new PhotoImage[1][];
					arr[0] = photos;

					return arr;
				}
			}

			// Find Exif-styled sets
			BracketedSetFinder setFinder = new BracketedSetFinder(BatchOptions.MaxTimeDifference, BatchOptions.MaxTimeDifferenceRAW,
			                                                      BatchOptions.MinImages, BatchOptions.MaxImages, BatchOptions.AllowEvenSets);


			// Sort photos alphabetically first, PhotoImages are not comparable
			Array.Sort(photos, delegate(PhotoImage x, PhotoImage y)
			           	{
							return x.FileName.CompareTo(y.FileName);
						});

			// A NumberOfImagesPerSet of 1 or below zero also ends up here. The sort above reorders
			// the caller's array in place, so allInputPhotos is left in file-name order.
			PhotoImage[][] setArr = setFinder.GetSets(photos);
			return setArr;
		}

		#region IDisposable Pattern Implementation
		/// <summary>
		/// Frees the cached copies, deletes the temp folder and disposes the current generator's
		/// inputs; FirstSetGenerator and resultPhotos are not touched here.
		/// </summary>
		public void Dispose()
		{
			ClearCache();

			if(tempFileRootFolder != null)
			{
				FileUtils.CleanTempFile(tempFileRootFolder);
	        }

			if(setGenerator != null)
			{
				if(setGenerator.InputPhotos != null)
				   foreach (var img in setGenerator.InputPhotos)
					   img.Dispose();

			   if(setGenerator.LowResInputPhotosBuffer != null)
					setGenerator.LowResInputPhotosBuffer.Dispose();
			}
		}
		#endregion
	}
}
