/*
 * Checks the HTML exposure report of BracketedPhotosAnalyzer and the grouping of files into
 * bracketed sets by BracketedSetFinder, using JPEGs generated into a per-instance folder. The
 * report tests turn files into calculation thumbnails through HdrGeneratorTests.Thumbnails and
 * wrap them as checked photos. They then look for LocalText strings in the returned HTML. The
 * set-finding test writes its own exif for each shot, with a camera name and capture time, so the
 * finder has timing to split on. It also slips in an unreadable file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Reports on a bracketed set's exposures; finding bracketed sets among files.</summary>
    [Collection("Library")]
    public class BracketTests
    {
        private readonly string folder = TestImages.NewFolder();

        /// <summary>As the program's input window hands its checked thumbnails to the report.</summary>
        private static List<CheckablePhoto> Checkable(string[] files)
        {
            // Every photo starts checked; a test that wants otherwise clears isChecked afterwards.
            return HdrGeneratorTests.Thumbnails(files).Select(p => new CheckablePhoto(p, true)).ToList();
        }

        /// <summary>
        /// 1000 to 4 step by a factor of four (2 EV) and cover both ends. 60 and 15 alone leave the
        /// bright end uncovered. 250, 180, 125, 90, 60 step by about 1.4 times, roughly half an EV,
        /// which is reported as too narrow, with no second message checked.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1000, 250, 60, 15, 4 }, LocalText.TextExposureReportMostUnderGood, LocalText.TextExposureReportMostOverGood)]
        [InlineData(new[] { 60, 15 }, LocalText.TextExposureReportBrightNotCovered, LocalText.TextExposureReportMostOverGood)]
        [InlineData(new[] { 250, 180, 125, 90, 60 }, LocalText.TextExposureReportSpacingTooNarrow, null)]
        public void Report_OnTheShotsExposures_SaysWhatTheyCoverAndMiss(int[] dens, string said, string alsoSaid)
        {
            // The set is written with no shift, with exif, without ghosts or noise, at 200 × 150
            // pixels, the same argument positions HdrGeneratorTests uses.
            string html = BracketedPhotosAnalyzer.analyseSourcePhotos(Checkable(TestImages.Set(folder, "r", dens, 0, true, null, 0, 200, 150)), false);
            // The report is an HTML fragment that begins with its head element.
            Assert.StartsWith("<head>", html);
            Assert.Contains(said, html);
            if (alsoSaid != null) Assert.Contains(alsoSaid, html);
        }

        [Fact]
        public void Report_WithNoShotChecked_SaysNothing()
        {
            List<CheckablePhoto> photos = Checkable(TestImages.Set(folder, "u", new[] { 250, 60, 15 }, 0, true, null, 0, 200, 150));
            photos.ForEach(p => p.isChecked = false);
            // With every photo unchecked the analyzer returns the empty string rather than a
            // report.
            Assert.Equal("", BracketedPhotosAnalyzer.analyseSourcePhotos(photos, false));
        }

        [Fact]
        public void Report_ShotsBracketedPartlyByIso_RanksThemByTheLightTheyTook()
        {
            // The second shot takes as much light as the first: a quarter of the time at four
            // times the ISO. The third takes four times as much: the spacing is 2 EV.
            var files = new[] { 60, 60, 15 }.Select((den, i) =>
            {
                using (var p = TestImages.Photo(den, 8, 0, default(System.Drawing.Rectangle), 0, 200, 150))
                {
                    // Only the second shot (i == 1) has two exif entries rewritten, giving the
                    // quarter time and fourfold ISO described above.
                    if (i == 1) { p.ExifBuffer[1] = 240; p.ExifBuffer[5] = 400; }
                    return TestImages.Save(p, Path.Combine(folder, "iso" + i + ".jpg"), EImageFormatType.JPEG);
                }
            }).ToArray();
            string html = BracketedPhotosAnalyzer.analyseSourcePhotos(Checkable(files), false);
            Assert.Contains(LocalText.TextExposureReportIsoChanged, html);
            // Ranked by light, the shots are 0 and 2 EV apart, so the 2 EV step must not be
            // flagged as too large.
            Assert.DoesNotContain(LocalText.TextExposureReportSpacingTooLarge, html);
        }

        [Fact]
        public void FindSets_AmongFiles_SplitsThemByTimeAndRepeatedExposure()
        {
            // Two brackets shot one after the other, then a lone shot five minutes later.
            var shots = new[] { 250, 60, 15, 250, 60, 15, 60 };
            // Shots 0 to 5 are one second apart; shot 6 comes 300 seconds after the first.
            var seconds = new[] { 0, 1, 2, 3, 4, 5, 300 };
            var taken = new DateTime(2021, 5, 4, 10, 0, 0);
            var files = shots.Select((den, i) =>
            {
                using (var p = TestImages.Photo(den))
                {
                    // The exif is replaced so that every shot carries the same camera name and its
                    // own capture time.
                    p.ExifBuffer = TestImages.Exif(den, "TestCam 1", taken.AddSeconds(seconds[i]));
                    return new FileInfo(TestImages.Save(p, Path.Combine(folder, "s" + i + ".jpg"), EImageFormatType.JPEG));
                }
            }).ToList();
            // An unreadable file among them is passed over.
            File.WriteAllText(Path.Combine(folder, "broken.jpg"), "not a photo");
            // The unreadable file sits at index 3, between the two brackets, so passing over it
            // must neither join nor break them.
            files.Insert(3, new FileInfo(Path.Combine(folder, "broken.jpg")));

            PhotoImage[][] sets = new BracketedSetFinder(3, 3, 3, 7, false).GetSets(files);
            // The lone seventh shot forms no set and the broken file appears in neither set. Sets
            // are compared by ShortFileName, in file order.
            Assert.Equal(new[] { "s0.jpg s1.jpg s2.jpg", "s3.jpg s4.jpg s5.jpg" },
                         sets.Select(set => string.Join(" ", set.Select(p => p.ShortFileName))).ToArray());
        }
    }
}
