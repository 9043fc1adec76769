// Stand-in for the command-line batch program that BatchProcessor starts once per bracketed set,
// from the program's folder under the file name BatchProcessor holds. That program can't be had;
// this console program reads the arguments BatchProcessor builds, merges the set with the
// library's HdrGenerator, renders each preset given (-x preset file, -0 Average, -1 Fusion/Auto)
// with ToneMapper or Blender, writes the results into the -d folder, prints BatchProcessor's
// progress codes on standard output ("code", or "code preset-index") and exits with its return
// codes: 0, -113 an input can't be read, -201 the set's photos differ in size, -4 out of memory,
// -1 any other failure.
// Names: the HDR is <base>.<ext>; each rendered preset is <base>_<preset name>, or with -ns
// <base><suffix> (and _<preset name> after it when the set has several presets). <base> follows
// -n: 0 first_last, 1 001_first, 2 1_first, 3 first_001, 4 first_1, 5 first, 9 folder_first
// (first and last are the set's file names without extension; the numbers come from -q).
// Paths may end in or hold '\' (BatchProcessor writes Windows paths); numbers may use a decimal comma.
// Read and not acted on: -z -Z -mp -mh -tr -k -r -co -lc -lclens -go -hn -sd, and the s (save the
// aligned photos) flag of -a.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Utils;

namespace BatchCL
{
    static class Program
    {
        class Preset { public string File; public int Method; public string Name; }

        static int Main(string[] args)
        {
            var presets = new List<Preset>();
            var files = new List<string>();
            bool makeHdr = false, align = false, noCrop = false, forceEv = false, ca = false, ns = false;
            int alignType = 0, noise = -1, noiseStrength = 0, wb = 0, curve = 0, naming = 0, setNumber = 1, bits = 0;
            int quality = 100, ghost = 0, maskW = 0, maskH = 0, maskN = 0, sharpen = 0, threshold = 0;
            float ev = 0, shift = 0, radius = 0;
            var contrast = new float[4];
            int[] resize = null;
            string outDir = ".", sizeFile = null, suffix = "", folder = "", hdrType = "hdr", ldrType = "jpg", maskFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                switch (a)
                {
                    case "-x": presets.Add(new Preset { File = PathArg(args[++i]) }); break;
                    case "-0": presets.Add(new Preset { Method = (int)EBlendingType.MertensNoAlign }); break;
                    case "-1": presets.Add(new Preset { Method = (int)EBlendingType.HighSpeedPreview }); break;
                    case "-xn": presets[presets.Count - 1].Name = args[++i]; break;
                    case "-3": makeHdr = true; break;
                    case "-e": case "-ef": forceEv = a == "-ef"; ev = Float(args[++i]); break;
                    case "-ca": ca = true; break;
                    case "-no0": case "-no1": case "-no2": case "-no9": noise = a[3] - '0'; break;
                    case "-nr": noiseStrength = (int)Float(args[++i]); break;
                    case "-cu": curve = (int)Float(args[++i]); break;
                    case "-wb": wb = (int)Float(args[++i]); break;
                    case "-g": ghost = (int)Float(args[++i]); break;
                    case "-gmf": maskFile = PathArg(args[++i]); break;
                    case "-gmw": maskW = (int)Float(args[++i]); break;
                    case "-gmh": maskH = (int)Float(args[++i]); break;
                    case "-gmn": maskN = (int)Float(args[++i]); break;
                    case "-am": shift = Float(args[++i]) / 100f; break;
                    // Lights and shadows shape the S-curve, darks deepen the shadows, highlights lift.
                    case "-cl": contrast[0] = Float(args[++i]) / 100f; break;
                    case "-cd": contrast[1] = Float(args[++i]) / 100f; break;
                    case "-ch": contrast[2] = Float(args[++i]) / 100f; break;
                    case "-cs": contrast[3] = Float(args[++i]) / 100f; break;
                    case "-sa": sharpen = (int)Float(args[++i]); break;
                    case "-sr": radius = Float(args[++i]); break;
                    case "-st": threshold = (int)Float(args[++i]); break;
                    case "-rs": resize = new[] { (int)Float(args[++i]), (int)Float(args[++i]), (int)Float(args[++i]) }; break;
                    case "-ofdf": sizeFile = PathArg(args[++i]); break;
                    case "-n": case "-ns":
                        naming = (int)Float(args[++i]);
                        ns = a == "-ns";
                        if (ns)
                            suffix = args[++i];
                        break;
                    case "-q": setNumber = (int)Float(args[++i]); break;
                    case "-o": folder = args[++i]; break;
                    case "-bi": bits = (int)Float(args[++i]); break;
                    case "-h": hdrType = args[++i]; break;
                    case "-j": quality = (int)Float(args[++i]); break;
                    case "-s": ldrType = args[++i]; break;
                    case "-d": outDir = PathArg(args[++i]); break;
                    case "-Z": case "-mp": case "-k": case "-r": case "-co": case "-lclens": case "-go": case "-sd": i++; break;
                    default:
                        // -a<type+1> with n (no crop) and s (save aligned) after it.
                        if (a.Length > 2 && a.StartsWith("-a") && char.IsDigit(a[2]))
                        {
                            align = true;
                            alignType = a[2] - '1';
                            noCrop = a.IndexOf('n') > 0;
                        }
                        else if (!a.StartsWith("-"))
                            files.Add(PathArg(a));
                        break;
                }
            }

            try
            {
                if (files.Count == 0)
                    return -113;
                var photos = new PhotoImage[files.Count];
                for (int i = 0; i < photos.Length; i++)
                {
                    try
                    {
                        photos[i] = new PhotoImage(files[i], false);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Can't read {0}: {1}", files[i], e.Message);
                        return -113;
                    }
                    if (photos[i].IsRaw)
                        Console.WriteLine(1001);
                    if (photos[i].Size != photos[0].Size)
                        return -201;
                }

                var settings = new XmpSettings[presets.Count];
                bool needsHdr = makeHdr;
                for (int k = 0; k < presets.Count; k++)
                {
                    settings[k] = presets[k].File != null ? XmpSettings.GetSettingsForFile(presets[k].File)
                        : new BlendingSettings((EBlendingType)presets[k].Method);
                    if (settings[k] == null)
                        Console.WriteLine("Can't read the preset {0}", presets[k].File);
                    else
                        needsHdr |= settings[k] is ToneMappingSettings;
                }

                string first = FileUtils.GetFileWithoutExt(files[0]), last = FileUtils.GetFileWithoutExt(files[files.Count - 1]);
                string[] bases = { files.Count > 1 ? first + "_" + last : first, setNumber.ToString("000") + "_" + first,
                    setNumber + "_" + first, first + "_" + setNumber.ToString("000"), first + "_" + setNumber, first };
                string baseName = naming == 9 ? folder + "_" + first : bases[naming >= 0 && naming < bases.Length ? naming : 0];
                Directory.CreateDirectory(outDir);
                var results = new List<string>();
                Size hdrSize = Size.Empty, ldrSize = Size.Empty;

                PhotoImage hdr = null;
                if (needsHdr)
                {
                    var gen = new HdrGenerator();
                    gen.InputPhotos = photos;
                    gen.IsPreview = false;
                    gen.UseGlobalBuffer = false;
                    gen.DisposeBufferOnDisk = false;
                    SetAlignment(gen, align, alignType, noCrop, shift);
                    gen.ReduceChromaticAberrations = ca;
                    if (noise >= 0)
                    {
                        gen.ReduceNoise = noise == 0 ? ENoiseReductionType.EnhanceDetails : noise == 1 ? ENoiseReductionType.Natural
                            : noise == 2 ? ENoiseReductionType.Strong : ENoiseReductionType.ByExposureFrame;
                        gen.NoiseReductionStrength = noiseStrength;
                    }
                    gen.ColorTemperature = wb;
                    gen.CurveType = curve == 1 ? ECurveType.VirtualSensor : ECurveType.Profile;
                    if (ghost > 0)
                    {
                        gen.GhostingType = EGhostingType.Movement;
                        gen.GhostingStrength = ghost;
                    }
                    if (maskFile != null && maskW == photos[0].Width && maskH == photos[0].Height)
                        ReadMasks(gen, maskFile, maskW, maskH, maskN);
                    if (ev > 0 && (forceEv || Array.Exists(photos, p => p.ExifBuffer == null || p.ExifBuffer[0] <= 0 || p.ExifBuffer[1] <= 0)))
                    {
                        // EV spacing: the photos, ordered by their medians, are ev apart.
                        int[] medians = new int[files.Count];
                        for (int i = 0; i < medians.Length; i++)
                            using (var p = new PhotoImage(files[i]))
                                medians[i] = p.ImageMedian;
                        float[] deltaT = new float[medians.Length];
                        InteropPM.GuessEV(0, medians.Length, ev, medians, deltaT);
                        gen.SetDelta(deltaT);
                    }
                    if (noise >= 0)
                        Console.WriteLine(1005);
                    if (align)
                        Console.WriteLine(1010);
                    Console.WriteLine(1103);
                    if (!gen.ExecuteProcess() || gen.OutputPhoto == null)
                    {
                        Console.WriteLine("The HDR merge failed");
                        return -1;
                    }
                    hdr = gen.OutputPhoto;
                    hdrSize = hdr.Size;
                    if (hdrType != "remove")
                    {
                        string ext = hdrType == "tif32" ? PhotomatixConstants.TiffDefaultExtension : hdrType == "dng32" ? PhotomatixConstants.DngDefaultExtension : hdrType;
                        hdr.FileName = Path.Combine(outDir, baseName + "." + ext);
                        if (hdrType == "exr") hdr.SaveAsExr(true);
                        else if (hdrType == "tif32") hdr.SaveAsFloatingPointTiff();
                        else if (hdrType == "dng32") hdr.SaveAsFloatingPointDNG();
                        else hdr.SaveAsRgbe();
                        results.Add(hdr.FileName);
                    }
                }

                for (int k = 0; k < presets.Count; k++)
                {
                    if (settings[k] == null)
                        continue;
                    int method = settings[k].MethodNumber;
                    PhotoImage ldr;
                    string tag;
                    if (settings[k] is ToneMappingSettings)
                    {
                        Console.WriteLine("{0} {1}", 1200 + method, k);
                        var tm = new ToneMapper((EToneMappingMethod)method);
                        tm.ApplySettings(settings[k]);
                        tm.InputPhoto = hdr;
                        tm.IsPreview = false;
                        tm.DisposeInput = false;
                        tm.ExecuteProcess();
                        ldr = tm.OutputPhoto;
                        tag = LocalText.GetMethodNameShort((EToneMappingMethod)method);
                    }
                    else
                    {
                        int code = method == PhotomatixConstants.ToneMappingMethodAverage ? 1100 : method == PhotomatixConstants.ToneMappingMethodAuto ? 1101
                            : method == PhotomatixConstants.ToneMappingMethodIntensive ? 1104 : method == PhotomatixConstants.ToneMappingMethodRealistic ? 1105 : 1102;
                        Console.WriteLine("{0} {1}", code, k);
                        var blender = new Blender((EBlendingType)method);
                        blender.ApplySettings(settings[k]);
                        var sources = new PhotoImage[files.Count];
                        for (int i = 0; i < sources.Length; i++)
                            sources[i] = new PhotoImage(files[i], false);
                        blender.InputPhotos = sources;
                        blender.IsPreview = false;
                        SetAlignment(blender, align, alignType, noCrop, shift);
                        blender.ExecuteProcess();
                        ldr = blender.OutputPhoto;
                        tag = LocalText.GetMethodNameShort((EBlendingType)method);
                    }
                    if (ldr == null)
                    {
                        Console.WriteLine("Nothing rendered with preset #{0}", k);
                        continue;
                    }
                    if (presets[k].Name != null)
                        tag = presets[k].Name;
                    tag = string.Join("_", tag.Split(Path.GetInvalidFileNameChars())).Replace(' ', '_');
                    if (sharpen > 0 || Array.Exists(contrast, c => c != 0))
                        PostProcess(ldr, contrast, sharpen, radius, threshold);
                    if (resize != null)
                    {
                        // Long edge to resize[0]; the short one to resize[1], or in proportion.
                        bool wide = ldr.Width >= ldr.Height;
                        int longEdge = resize[0], shortEdge = resize[2] != 0 ? (int)Math.Round((double)Math.Min(ldr.Width, ldr.Height) * longEdge / Math.Max(ldr.Width, ldr.Height)) : resize[1];
                        ldr.Resize(wide ? new Size(longEdge, shortEdge) : new Size(shortEdge, longEdge));
                    }
                    if (bits == 8 && ldr.BitsPerSample == 16)
                        ldr.From16To8();
                    ldr.SourceImageFileForMetaData = files[0];
                    ldr.ProcessingMethod = method;
                    string name = ns ? baseName + suffix + (presets.Count > 1 ? "_" + tag : "") : baseName + "_" + tag;
                    if (ldrType == "tif")
                    {
                        ldr.FileName = Path.Combine(outDir, name + "." + PhotomatixConstants.TiffDefaultExtension);
                        ldr.SaveAsTiff();
                    }
                    else if (ldrType == "dng")
                    {
                        ldr.FileName = Path.Combine(outDir, name + "." + PhotomatixConstants.DngDefaultExtension);
                        ldr.SaveAsDng();
                    }
                    else
                    {
                        ldr.FileName = Path.Combine(outDir, name + "." + PhotomatixConstants.JpegDefaultExtension);
                        ldr.SaveAsJpeg(quality);
                    }
                    results.Add(ldr.FileName);
                    if (ldrSize.IsEmpty)
                        ldrSize = ldr.Size;
                }

                if (sizeFile != null)
                {
                    if (hdrSize.IsEmpty) hdrSize = ldrSize;
                    if (ldrSize.IsEmpty) ldrSize = hdrSize;
                    results.Insert(0, string.Format("{0} {1} {2} {3}", hdrSize.Width, hdrSize.Height, ldrSize.Width, ldrSize.Height));
                    File.WriteAllLines(sizeFile, results.ToArray());
                    results.RemoveAt(0);
                }
                if (results.Count > 0)
                    Console.WriteLine(5000);
                return 0;
            }
            catch (OutOfMemoryException)
            {
                return -4;
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed: {0}", e.Message);
                return -1;
            }
        }

        static void SetAlignment(PhotoProcessor processor, bool align, int type, bool noCrop, float shift)
        {
            processor.AlignImages = align;
            // The fourth kind (best) aligns by translation, as hand-held shots are.
            processor.AlignmentType = type > (int)EAlignmentType.TripodShot_NoLightChange ? EAlignmentType.HandHeldShot : (EAlignmentType)type;
            processor.AlignmentCrop = !noCrop;
            processor.AligmentMaxShiftProportion = shift;
        }

        /// <summary>
        /// The mask file BatchProcessor writes: the photo index of each mask (int32), then one
        /// 1-bit mask of w*h pixels per index.
        /// </summary>
        static void ReadMasks(HdrGenerator gen, string file, int w, int h, int n)
        {
            var indexes = new int[n];
            var masks = new byte[n][];
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                for (int i = 0; i < n; i++)
                    indexes[i] = reader.ReadInt32();
                for (int i = 0; i < n; i++)
                    masks[i] = reader.ReadBytes((int)Math.Ceiling(w * h / 8.0));
            }
            gen.GhostingType = EGhostingType.RetouchedImage;
            gen.PhotoAssignedGhostedRects = indexes;
            gen.CoordGhostedRects = masks;
        }

        /// <summary>Contrast curve and sharpening, the way the library's Converter applies them.</summary>
        static void PostProcess(PhotoImage photo, float[] contrast, int amount, float radius, int threshold)
        {
            int[] lut = new int[1 << 16];
            InteropPM.get_contrast_lut(contrast, lut);
            ushort[] lut16 = new ushort[lut.Length];
            for (int i = 0; i < lut.Length; i++)
                lut16[i] = (ushort)lut[i];
            using (var post = new PostProcessor())
            {
                post.CurrentSettings.SetDefault();
                post.CurrentSettings.SharpenAmount = amount;
                post.CurrentSettings.SharpenRadius = radius;
                post.CurrentSettings.SharpenThreshold = threshold;
                post.CurrentSettings.Lut16 = lut16;
                post.RedoWatermark = RegistrationController.UnregisteredVersion();
                post.InputPhoto = photo;
                post.IsPreview = false;
                post.DisposeInput = false;
                post.DisposeOutput = false;
                post.ExecuteProcess();
            }
        }

        static string PathArg(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        static float Float(string text)
        {
            return float.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
        }
    }
}
