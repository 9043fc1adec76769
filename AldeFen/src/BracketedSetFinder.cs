/*
 * Groups a sequence of photos into bracketed exposure sets by walking them in the given order and
 * cutting a new set whenever a timing, size, format or exposure rule breaks. GetSets over files
 * filters with the optional predicate, loads each PhotoImage and stores null when a load fails,
 * then hands the list to GetSets over images. That method keeps one running set and a list of
 * finished sets. At each cut, and again at the end, IsBracketedSet decides whether the running set
 * is kept. Only neighbouring images are compared, so input order decides the result.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Photomatix.Misc;
using Photomatix.Utils;

#endregion

namespace AldeFen
{
    public class BracketedSetFinder
    {
        /// <summary>
        /// These are inclusive size bounds for IsBracketedSet; maxImages also forces a cut in
        /// GetSets once the running set is full.
        /// </summary>
        private readonly int minImages;
        private readonly int maxImages;
        private readonly bool allowEvenSets;
        /// <summary>
        /// Both limits are in seconds; GetSets uses maxTimeDifferenceRAW for RAW images and
        /// maxTimeDifference for all other images.
        /// </summary>
        private readonly double maxTimeDifference;
        private readonly double maxTimeDifferenceRAW;
        private readonly Predicate<FileInfo> searchCriteria;

        ///<param name="maxTimeDifference">Maximum delay between set frames in seconds</param>
        ///<param name="minImages">Minimum size of set</param>
        ///<param name="maxImages">Maximum size of set</param>
        ///<param name="allowEvenSets">Should even length sets be considered?</param>
        ///<param name="searchCriteria">Decides which files should be considered for sets</param>
        public BracketedSetFinder(double maxTimeDifference,
            int minImages, int maxImages, bool allowEvenSets, Predicate<FileInfo> searchCriteria)
            : this(maxTimeDifference, maxTimeDifference, minImages, maxImages, allowEvenSets)
        {
            // The chained constructor receives maxTimeDifference for both limits, so RAW and other
            // frames share one gap limit. The five-argument constructor leaves searchCriteria
            // null, and then every file is loaded.
            this.searchCriteria = searchCriteria;
        }

        /// <summary>
        /// Two exposures closer than this, in log2 units, count as the same bracket step.
        /// </summary>
        private double minLog2Diff = .2d;

        ///<param name="maxTimeDifference">Maximum delay between set frames in seconds</param>
        ///<param name="minImages">Minimum size of set</param>
        ///<param name="maxImages">Maximum size of set</param>
        ///<param name="allowEvenSets">Should even length sets be considered?</param>
        public BracketedSetFinder(double maxTimeDifference, double maxTimeDifferenceRAW,
            int minImages, int maxImages, bool allowEvenSets)
        {
            this.maxTimeDifference = maxTimeDifference;
            this.maxTimeDifferenceRAW = maxTimeDifferenceRAW;
            this.minImages = minImages;
            this.maxImages = maxImages;
            this.allowEvenSets = allowEvenSets;
        }

        /// <summary>
        /// Gives "[1,2,3]" with no spaces, and "[]" for an empty array.
        /// </summary>
        private static string ToString(int[] arr)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("[");
            bool first = true;
            foreach (int i in arr)
            {
                if (!first)
                    builder.Append(",");
                else
                    first = false;
                builder.Append(i);
            }
            builder.Append("]");
            return builder.ToString();
        }

        /// <summary>
        /// Example with minImages 3, maxImages 7 and allowEvenSets false: 2 or 8 images fail the
        /// range check, 4 fails the even check and 5 passes.
        /// </summary>
        private bool IsBracketedSet(ArrayList set)
        {
            if (set.Count < minImages || set.Count > maxImages) return false;
            if (set.Count % 2 == 0 && !allowEvenSets)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example: the set holds an image at -6.0 and a new one is at -6.1; the difference of 0.1
        /// is below 0.2, so this returns true and GetSets starts a new set.
        /// </summary>
        private bool ContainsLog2Exposure(ArrayList set, double log2Exposure)
        {
            foreach (PhotoImage image in set)
            {
                if (Math.Abs(image.Info.ExifInfo.Log2ExposureValue - log2Exposure) < minLog2Diff)
                    return true;
            }
            return false;
        }
        
        public PhotoImage[][] GetSets(IEnumerable<PhotoImage> images) {
            ArrayList currentSet = new ArrayList();
            ArrayList sets = new ArrayList();

            TimeSpan timerSpan = TimeSpan.Zero;
            TimeSpan sortSpan = TimeSpan.Zero;
            
            foreach (PhotoImage image in images) {
                
                DateTime st = DateTime.Now;
                // Null entries stand for unreadable files; they are skipped without ending the
                // running set.
                if (image == null) {
                    continue;
                }

                MiscUtils.TraceMsg("Finding set on {0}", image.FileName);
                MiscUtils.TraceMsg("***Elapsed for read image: {0}", (((System.DateTime.Now - st).Milliseconds)/1000.0f));
                timerSpan += System.DateTime.Now - st;
                
                DateTime sortStart = System.DateTime.Now;
                // Images lacking a recognized format, EXIF data, a positive exposure and aperture,
                // or a timestamp neither join nor end the running set.
                if (image.ImageFormat != EImageFormatType.Unrecognized && image.ExifBuffer != null) {
                    ExifInfo info = image.Info.ExifInfo;
                    MiscUtils.TraceMsg("-- {0}: {1}", image.ShortFileName, info);

                    if (info.Exposure > 0 && info.Aperture > 0 && info.Timestamp != ExifInfo.MissingDateTime) {
                        if (currentSet.Count > 0) {
                            PhotoImage prevImage = (PhotoImage)currentSet[currentSet.Count - 1];
                            DateTime prevTime = prevImage.Info.ExifInfo.Timestamp;

                            // The current timestamp is moved back by its exposure time before the
                            // gap is measured. Example: previous 12:00:00 and current 12:00:02
                            // with a 1.5 s exposure give a 0.5 s gap.
                            DateTime currentTime = info.Timestamp.AddSeconds(-info.Exposure);
                            TimeSpan distance = currentTime.Subtract(prevTime);

                            MiscUtils.TraceMsg("-- Time from last one: {0}", distance.TotalSeconds);

                            double timeBetweenFrames = (image.IsRaw ? maxTimeDifferenceRAW : maxTimeDifference);

                            // The set ends if the gap in either direction exceeds the limit, if
                            // the set already holds maxImages, if the file format changes, or if
                            // the new exposure repeats a step already in the set.
                            if (!(Math.Abs(distance.TotalSeconds) <= timeBetweenFrames
                                && currentSet.Count < maxImages
                                && prevImage.ImageFormat == image.ImageFormat) || ContainsLog2Exposure(currentSet, info.Log2ExposureValue)) {
                                MiscUtils.TraceMsg("-- End of set.  Reason:");
                                if (distance.TotalSeconds > maxTimeDifference)
                                    MiscUtils.TraceMsg("-- Time between photos too long: {0}", distance.TotalSeconds);
                                else if (!(currentSet.Count < maxImages))
                                    MiscUtils.TraceMsg("-- Too many photos in set: already have {0}", currentSet.Count);
                                else if (!(prevImage.ImageFormat == image.ImageFormat))
                                    MiscUtils.TraceMsg("-- Format switch: old format: {0}, new format: {1}", prevImage.ImageFormat, image.ImageFormat);
								else
                                    MiscUtils.TraceMsg("-- Set already contains log2 exposure similar to {0}", info.Log2ExposureValue);

                                if (IsBracketedSet(currentSet)) {
                                    sets.Add(currentSet.ToArray(typeof(PhotoImage)));
                                    MiscUtils.TraceMsg("-- Adding set of length " +
                                                       currentSet.Count);
                                }
                                else MiscUtils.TraceMsg("-- Set length {0}: Not a set.", currentSet.Count);
                                // The array was already copied into sets, so clearing is safe; the
                                // image that caused the cut then starts the new set.
                                currentSet.Clear();
                            }
                        }
                        currentSet.Add(image);
                    }
                }
                MiscUtils.TraceMsg("***Elapsed for sorting: {0}", ((DateTime.Now - sortStart).Milliseconds / 1000.0f));
                sortSpan += System.DateTime.Now - sortStart;
            }
            MiscUtils.TraceMsg("***Total Elapsed reading image : {0}\n***Total Elapsed sorting : {1}\n", timerSpan.Milliseconds / 1000.0f, sortSpan.Milliseconds / 1000.0f);
            // Flushes the set still open when the input runs out, using the same size rules as a
            // cut.
            if (IsBracketedSet(currentSet)) {
                sets.Add(currentSet.ToArray(typeof(PhotoImage)));
                MiscUtils.TraceMsg("-- Adding set of length " + currentSet.Count);
            }
            return (PhotoImage[][])sets.ToArray(typeof(PhotoImage[]));
        }
        
        public PhotoImage[][] GetSets(IEnumerable<FileInfo> files)
        {
            ArrayList photos = new ArrayList();
            foreach (FileInfo i in files)
            {
                // Files rejected by searchCriteria are never loaded.
                if (searchCriteria != null && !searchCriteria(i))
                    continue;
                try
                {
                    PhotoImage image = new PhotoImage(i.FullName, false);
                    photos.Add(image);
                }
                catch (Exception)
                {
                    // The null keeps a failed load visible to the image overload, which skips it.
                    photos.Add(null);
                }
            }
            return GetSets((PhotoImage[])photos.ToArray(typeof(PhotoImage)));
        }
       
    }

}
