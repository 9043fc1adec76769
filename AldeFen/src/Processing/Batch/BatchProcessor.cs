/*
 * Runs an external PhotomatixCL.exe command-line tool over a list of input images split into
 * consecutive sets, starting one child process per set and turning its output into progress
 * events. StartBatch runs StartBatchProcess on a thread-pool thread. For each set, StartProcess
 * calls InitProcess, which builds the command line from the public settings (BuildArguments) and
 * the set's file names (GetCurrentFiles), then starts the child and reads its standard output
 * through ReadOutput on a second asynchronous delegate. Numeric output lines go to TreatCode, and
 * the exit code goes to TreatReturnCode. The fields indexImage and currentSetNumber pick the
 * current set and advance together; outputDirs records which output folders received results, and
 * temporaryCLFiles collects temporary files that are deleted when the batch ends. After the last
 * set it can crop every output to the smallest size seen for its input size, and it can write the
 * settings used as XMP files.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing;

using Photomatix.Misc;
using Photomatix.Utils;
using AldeFen.Processing.Settings;


namespace AldeFen.Processing.Batch {
    /// <summary>
    /// All settings must be assigned before StartBatch. InputImages and NumberOfImagesInSet
    /// together define the sets as consecutive runs of images: nine images with counts {3,3,3} give
    /// three sets that start at indices 0, 3 and 6.
    /// </summary>
    public class BatchProcessor : IProcess {
        /// <summary>
        /// These codes are matched against the first number on a line of the child's standard
        /// output in TreatCode; a second number on the same line, if present, becomes the subcode.
        /// </summary>
        private const int CodeProcessRaw = 1001;
        private const int CodeNoiseReduction = 1005;
        private const int CodeAlign = 1010;

        private const int CodeGenerateHdr = 1103;
        private const int CodeStripGenerateHdr = 1110;

        /// <summary>
        /// A code is treated as this one if it lies anywhere from 1500 up to 1999; the strip number
        /// is the code minus 1500, so 1503 reports strip 3.
        /// </summary>
        private const int CodeStripProcess = 1500;

        private const int CodeToneMapDE = 1201;
        private const int CodeToneMapTC = 1202;
        private const int CodeToneMapContrastOptimizer = 1203;
        private const int CodeToneMapToneBalancer = 1204;

        private const int CodeBlendingAverage = 1100;
        private const int CodeBlendingAuto = 1101;
        private const int CodeBlendingAdjust = 1102;
        private const int CodeBlendingIntensive = 1104;
        private const int CodeBlendingRealistic = 1105;

        /// <summary>
        /// On receiving this code, TreatCode marks the current output folder as populated in
        /// outputDirs and shows no message.
        /// </summary>
        private const int CodeAtLeastOneOutputOK = 5000;

        /// <summary>
        /// Holds the strip number from the last strip code and is read by FormatStripProcess.
        /// </summary>
        private int stripNumber = 1;

        /// <summary>
        /// Lets ReadOutput run through BeginInvoke while StartProcess waits for the child to exit.
        /// </summary>
        private delegate void ReadOutputDelegate(StreamReader reader);
        /// <summary>
        /// Child process for the current set; StartProcess sets it back to null after each set, and
        /// StopBatch kills it while it runs.
        /// </summary>
        private Process procPhotomatixCL;
        /// <summary>
        /// Set by StopBatch and cleared at the start of each set and of each batch. The set loop
        /// checks it before each set, and BatchDone reports it.
        /// </summary>
        private bool cancelled = false;
        private string[] inputImages;
        private int jpegQuality = 100;

        private bool alignImages = true;
        private EAlignmentType alignmentType = EAlignmentType.BestEvenUseful;
        private float alignmentMaxShiftProportion;

        private EImageFormatType hdrSaveType = EImageFormatType.HDR;
        private EImageFormatType ldrSaveType = EImageFormatType.JPEG;

        /// <summary>
        /// Temporary settings, size and ghost-mask files made for the command line; the finally
        /// block of StartBatchProcess deletes them all and empties the list.
        /// </summary>
        private List<string> temporaryCLFiles = new List<string>();

        /// <summary>
        /// presetNames and presetIsBuiltin are parallel lists rebuilt by BuildArguments for every
        /// set. TreatCode reads both at the subcode index, so entry i describes the i-th preset put
        /// on the command line.
        /// </summary>
        private List<string> presetNames;
        private List<bool> presetIsBuiltin;
        private string outputPath;
        private bool outputRelativeToSource;
        /// <summary>
        /// Index into inputImages of the first image of the current set; StartBatchProcess adds
        /// each set's count to it after that set finishes.
        /// </summary>
        private int indexImage;

        private int[] numberOfImagesInSet;

        private bool generateHdr;

        private bool noCrop;

        private bool saveAlignedOutput;

        private int ldrBits;

        private bool customLocation = false;
        
        private bool deleteHdr = false;

        private bool findSettingsTCFromFile = false;
        private bool findSettingsDEFromFile = false;

        private Hashtable folderXMPTCFiles;
        private Hashtable folderXMPDEFiles;

        private ToneMappingSettings settingsTC;
        private ToneMappingSettings settingsDE;
        private HdrSettings settingsHdr;

        /// <summary>
        /// Maps an output folder path to a bool. StartProcess adds a new folder as false, and code
        /// 5000 sets it to true. GetFolderList splits the keys on this flag.
        /// </summary>
        private Hashtable outputDirs;

        private List<CustomSettings> inputPresets;

        /// <summary>
        /// BuildArguments turns each value into a digit after -n or -ns; the set-number values also
        /// add -q, and FolderName adds -o with the folder name.
        /// </summary>
        public enum ENamingType {
            FirstImage,
            SetNumberStartLong,
            SetNumberStartShort,
            SetNumberEndLong,
            SetNumberEndShort,
            FolderName,
            FirstImageDontConcatenate
        }

        private ENamingType namingType;
        private string namingSuffix;

        public BatchProcessor() {
        }

        private int progressGlobal;
        private int progressLocal;

        /// <summary>
        /// Loop variable of StartBatchProcess; indexes numberOfImagesInSet and, when there are no
        /// presets, InputSettings.
        /// </summary>
        private int currentSetNumber;

        /// <summary>
        /// maxGlobalProgress is the summed weight of all sets. maxLocalProgress is recounted by
        /// BuildArguments as one plus one for each stage that will report progress.
        /// </summary>
        private int maxGlobalProgress;
        private int maxLocalProgress;

        public event Photomatix.Misc.PhotomatixEvents.BatchProgressHandler BatchProgressing;

        /// <summary>
        /// When OverrideMessage is set, it replaces every text sent here. The text goes to
        /// BatchProgressing and to the ProgressMeter, which always receives a fixed position of 0
        /// out of 1.
        /// </summary>
        protected void NotifyProgress(string progressText, ELoggingType messageType) {
            if (msgOverride != null) {
                progressText = msgOverride;
            }
            if (BatchProgressing != null)
                BatchProgressing(progressText, messageType);
            if (notifier != null)
                notifier.SetProgress(progressText, 0, 1);
        }

        public event Photomatix.Misc.PhotomatixEvents.BatchProgressNumberHandler BatchProgressedGlobally;
        public event Photomatix.Misc.PhotomatixEvents.BatchProgressNumberHandler BatchProgressedLocally;

        /// <summary>
        /// Routes a numeric position to the local (per-set) or the global (whole-batch) event,
        /// paired with the matching maximum.
        /// </summary>
        protected void NotifyProgress(bool local, int curVal, int maxVal) {
            // Local?
            if (local) {
                if (BatchProgressedLocally != null)
                    BatchProgressedLocally(curVal, maxVal);
            }
            else {
                if (BatchProgressedGlobally != null)
                    BatchProgressedGlobally(curVal, maxVal);
            }
        }

        /// <summary>
        /// Every assignment raises the global progress event, so ProgressGlobal += w notifies once
        /// with the new sum.
        /// </summary>
        private int ProgressGlobal {
            set {
                progressGlobal = value;
                NotifyProgress(false, progressGlobal, maxGlobalProgress);
            }
            get {
                return progressGlobal;
            }
        }

        /// <summary>
        /// TreatCode adds one for each completed stage. StartProcess resets it to 0 at the start of
        /// each set, and BuildArguments sets the matching maximum.
        /// </summary>
        private int ProgressLocal {
            set {
                progressLocal = value;
                NotifyProgress(true, progressLocal, maxLocalProgress);
            }
            get {
                return progressLocal;
            }
        }

        public string[] InputImages {
            get {
                return inputImages;
            }
            set {
                inputImages = value;
            }
        }

        public List<CustomSettings> InputPresets {
            get {
                return inputPresets;
            }
            set {
                inputPresets = value;
            }
        }

        /// <summary>
        /// Used only when InputPresets is null: one entry per set, read at currentSetNumber, and
        /// saved afterwards by SaveCustomXmpSettings.
        /// </summary>
        public List<XmpSettings> InputSettings { get; set; }

        public string OutputPath {
            get {
                return outputPath;
            }
            set {
                // Appends a backslash unless the value already ends with one, so "C:\out" becomes
                // "C:\out\". For an empty string, LastIndexOf returns -1, which equals Length-1,
                // so it stays empty. A null value throws.
                outputPath = value + ((value.LastIndexOf("\\") != value.Length-1) ? "\\" : "");
            }
        }

        public bool OutputRelativeToSource {
            get {
                return outputRelativeToSource;
            }
            set {
                outputRelativeToSource = value;
            }
        }

        /// <summary>
        /// Folders that received at least one output (code 5000); only meaningful once
        /// StartBatchProcess has created outputDirs.
        /// </summary>
        public string[] PopulatedOutputFolders {
            get {
                return GetFolderList(true);
            }
        }

        public string[] UnpopulatedOutputFolders {
            get {
                return GetFolderList(false);
            }
        }

        /// <summary>
        /// When true, BuildArguments adds no tone-mapping preset arguments and presetNames stays
        /// empty.
        /// </summary>
        public bool GenerateHdrOnly {
            get {
                return generateHdr;
            }
            set {
                generateHdr = value;
            }
        }

        public int[] NumberOfImagesInSet {
            get {
                return numberOfImagesInSet;
            }
            set {
                numberOfImagesInSet = value;
            }
        }

        public int JpegQuality {
            get { return jpegQuality; }
            set { jpegQuality = value; }
        }

        public bool AlignImages { get { return alignImages; } set { alignImages = value; } }
        public EAlignmentType AlignmentType { get { return alignmentType; } set { alignmentType = value; } }
        public float AlignmentMaxShiftProportion { get { return alignmentMaxShiftProportion; } set { alignmentMaxShiftProportion = value; } }

        public bool NoCrop {
            get {
                return noCrop;
            }
            set {
                noCrop = value;
            }
        }

        public bool SaveAlignedOutput {
            get {
                return saveAlignedOutput;
            }
            set {
                saveAlignedOutput = value;
            }
        }
        public bool CustomLocation {
            get {
                return customLocation;
            }
            set {
                customLocation = value;
            }
        }
        public bool DeleteHdr {
            get {
                return deleteHdr;
            }
            set {
                deleteHdr = value;
            }
        }
        public EImageFormatType HdrSaveType {
            get {
                return hdrSaveType;
            }
            set {
                hdrSaveType = value;
            }
        }
        public EImageFormatType LdrSaveType {
            get {
                return ldrSaveType;
            }
            set {
                ldrSaveType = value;
            }
        }

        public bool FindDetailsEnhancerSettingsFromFile {
            get {
                return findSettingsDEFromFile;
            }
            set {
                findSettingsDEFromFile = value;
            }
        }

        public ToneMappingSettings DetailsEnhancerSettings {
            get {
                return settingsDE;
            }
            set {
                settingsDE = value;
            }
        }

        public bool FindToneCompressorSettingsFromFile {
            get {
                return findSettingsTCFromFile;
            }
            set {
                findSettingsTCFromFile = value;
            }
        }

        public ToneMappingSettings ToneCompressorSettings {
            get {
                return settingsTC;
            }
            set {
                settingsTC = value;
            }
        }

        public int LdrBits {
            get {
                return ldrBits;
            }
            set {
                ldrBits = value;
            }
        }

        public HdrSettings HdrGenerationSettings {
            get {
                return settingsHdr;
            }
            set {
                settingsHdr = value;
            }
        }

        public bool SaveCustomSettings { get; set; }

        public ENamingType NamingType {
            get {
                return namingType;
            }
            set {
                namingType = value;
            }
        }

        public string NamingSuffix {
            get {
                return namingSuffix;
            }
            set {
                namingSuffix = value;
            }
        }

        /// <summary>
        /// Any non-null value replaces every text passed to the string overload of NotifyProgress.
        /// </summary>
        private string msgOverride;

        public string OverrideMessage {
            get {
                return msgOverride;
            }
            set {
                msgOverride = value;
            }
        }

        public int ResizeLongEdge { get; set; }

        public int ResizeShortEdge { get; set; }

        public bool ResizeShortEdgeProportionally { get; set; }

        public bool ApplySmallestCropToAllImages { get; set; }

        public int SharpenAmount { get; set; }

        public float SharpenRadius { get; set; }

        public int SharpenThreshold { get; set; }

        public int ContrastHighlights { get; set; }

        public int ContrastLights { get; set; }

        public int ContrastShadows { get; set; }

        public int ContrastDarks { get; set; }

        private int lastReturnCode;

        /// <summary>
        /// Exit code of the most recent child process, stored by TreatReturnCode after sign
        /// handling.
        /// </summary>
        public int LastReturnCode {
            get {
                return lastReturnCode;
            }
        }

        /// <summary>
        /// Checks only that InputImages has been assigned; the set counts and settings are not
        /// checked.
        /// </summary>
        protected bool VerifyIntegrity() {
            bool verify = true;

            verify = verify && inputImages != null;

            return verify;
        }

        /// <summary>
        /// The only warning given is when strip-by-strip HDR generation and alignment are both on.
        /// </summary>
        protected void PrintSettingsWarnings() {
            if (HdrGenerationSettings != null) {
                if (HdrGenerationSettings.StripByStrip && AlignImages)
                    NotifyProgress(LocalText.TextMsgBatchWarnStripAlign, ELoggingType.Update);
            }
        }

        /// <summary>
        /// Path passed with -ofdf for the current set. After each set, StartBatchProcess reads its
        /// first line as four integers (HDR width and height, then LDR width and height) and reads
        /// each further line as the path of an output file.
        /// </summary>
        private string tempSizeFileName = null;
        /// <summary>
        /// Both maps are keyed by the size of a set's first input image and keep the smallest width
        /// and height reported so far for that size.
        /// </summary>
        private Dictionary<Size, Size> hdrSizes;
        private Dictionary<Size, Size> ldrSizes;
        private List<PhotoImage[]> imagesToResize;

        /// <summary>
        /// Converts the ghost mask file into a file of integer dimensions followed by raw bitmaps,
        /// written in that order. Returns false and removes the output file when the mask can't be
        /// converted or written. On success, savedNumImages is replaced by the number of dimension
        /// entries.
        /// </summary>
        private bool SaveGhostMaskBitmap(string ghostMaskInFile, string ghostMaskBitmapOutFile, out int savedNumImages, out int savedMaskWidth, out int savedMaskHeight) {
            bool success = true;
            int[] savedDimensions = null;
            byte[][] savedBitmaps = null;
            // CreateNew throws if the output file already exists. The file holds the integer
            // dimensions in platform byte order, followed by the raw bitmaps. If an IO error
            // leaves a partial file, that file is deleted; a mask that can't be read counts as one.
            using (FileStream fileStream = new FileStream(ghostMaskBitmapOutFile, FileMode.CreateNew)) {
                bool isIndividual = InteropWrapper.GetGhostMaskBitmaps(ghostMaskInFile, out savedNumImages, out savedMaskWidth, out savedMaskHeight, out savedDimensions, out savedBitmaps);
                try {
                    if (!isIndividual)
                        throw new IOException(ghostMaskInFile);
                    // Each dimension is written as the bytes returned by BitConverter for an int,
                    // with no separator or count before it.
                    foreach (int i in savedDimensions) { 
                        byte[] dimensionBytes = BitConverter.GetBytes(i);
                        fileStream.Write(dimensionBytes, 0, dimensionBytes.Length);
                    }
                    foreach (byte[] bitmapBytes in savedBitmaps) {
                        fileStream.Write(bitmapBytes, 0, bitmapBytes.Length);
                    }
                    savedNumImages = savedDimensions.Length;
                } catch (IOException) {
                    success = false;
                }
            }
            // The delete comes after the using block so the stream is already closed. An error
            // while deleting is ignored, and the false result still stands.
            if (!success) {
                try {
                    File.Delete(ghostMaskBitmapOutFile);
                } catch (Exception) {
                }
            }
            return success;
        }

        /// <summary>
        /// Filled once per batch by StartBatchProcess when the mask is saved. BuildArguments passes
        /// them with -gmf, -gmw, -gmh and -gmn, and the set loop stops if the mask has more images
        /// than a set.
        /// </summary>
        private int savedGhostMaskNumImages;
        private int savedGhostMaskWidth;
        private int savedGhostMaskHeight;
        private string savedGhostMaskBitmap;

        /// <summary>
        /// Builds the option part of the command line for the set at currentSetNumber and
        /// indexImage, so it must run after both are updated. As side effects, it resets
        /// maxLocalProgress, rebuilds presetNames and presetIsBuiltin, and registers the temporary
        /// files it creates.
        /// </summary>
        protected string BuildArguments() {
            uint uKey = InteropPM.bk();
            maxLocalProgress = 1;

            StringBuilder args = new StringBuilder();
            args.Append("-z ");
            args.AppendFormat("-Z {0:X} ", uKey);

            PrintSettingsWarnings();

            // Tone mapping (-3) is requested unless the HDR is to be removed; a preset with
            // ProcessingMethod below 3 turns it back on.
            bool useTMO = !DeleteHdr;

            if (!GenerateHdrOnly && !SaveAlignedOutput) {
                presetNames = new List<string>();
                presetIsBuiltin = new List<bool>();
                // Non-preview path: exactly one settings object per set, written to a temporary
                // XMP file.
                if (inputPresets == null) {
                    // No preview
                    maxLocalProgress++;
                    XmpSettings settings = InputSettings[currentSetNumber];

                    string tempFile = RegistryAccess.GetTemporaryFileName();
                    settings.SaveXmpParams(tempFile);
                    temporaryCLFiles.Add(tempFile);

                    // An unnamed setting is labelled by its method, so a Compressor method gives
                    // "Compressor Custom Settings"; a named one counts as built in for progress
                    // messages.
                    string settingsName = String.IsNullOrEmpty(settings.PresetName) ? NameForMethod(settings.MethodNumber) + " Custom Settings" : settings.PresetName;

                    // The Average method is selected by -0 and no settings file; every other
                    // method passes the temporary file with -x. Quotes are removed from the name
                    // so they can't close the quoted argument early.
                    if (settings.MethodNumber == PhotomatixConstants.ToneMappingMethodAverage)
                        args.AppendFormat("-0 -xn \"{0}\" ", settingsName.Replace("\"", ""));
                    else
                        args.AppendFormat("-x \"{0}\" -xn \"{1}\" ", tempFile, settingsName.Replace("\"", ""));
                    presetNames.Add(settingsName);
                    presetIsBuiltin.Add(!String.IsNullOrEmpty(settings.PresetName));
                }
                else {
                    // Preview
                    foreach (CustomSettings preset in inputPresets) {
                        maxLocalProgress++;
                        string presetName = preset.Name;
                        // Normalises the name for -xn. A trailing run of whitespace and digits
                        // loses its whitespace, other whitespace runs become one space, spaces
                        // become underscores, "&&" becomes "&" and quotes are dropped, so "Grunge
                        // Style 3" becomes "Grunge_Style3".
                        string q = "(\\s+(\\d+))$";
                        Regex re = new Regex(q);
                        presetName = re.Replace(presetName, "${2}");
                        q = "(\\s+)";
                        re = new Regex(q);
                        presetName = re.Replace(presetName, " ");
                        presetName = presetName.Replace(" ", "_").Replace("&&", "&").Replace("\"", "");
                        // The unmodified name, with only "&&" collapsed, is kept for the progress
                        // messages that TreatCode formats.
                        presetNames.Add(preset.Name.Replace("&&", "&"));
                        presetIsBuiltin.Add(preset.Type == CustomSettings.SettingsType.BuiltInPreset);

                        if (preset.ProcessingMethod < 3)
                            useTMO = true;

                        // A preset with a file name equal to a localised label selects -0 or -1;
                        // any other file name is passed with -x, and its -xn name is added only
                        // when there is more than one preset.
                        if (preset.FileName != null) {
                            if (preset.FileName == LocalText.TextTxtAve)
                                args.AppendFormat("{0} ", "-0");
                            else if (preset.FileName == LocalText.TextPresetThumbnailsFusionAuto)
                                args.AppendFormat("{0} ", "-1");
                            else {
                                args.AppendFormat("-x \"{0}\" ", preset.FileName);
                                if (InputPresets.Count > 1)
                                    args.AppendFormat("-xn \"{0}\" ", presetName);
                            }
                        }
                        else if (preset.Settings != null) {
                            XmpSettings settings = preset.Settings;

                            // A settings object that was loaded from a file reuses that file;
                            // otherwise it is saved to a new temporary file that is deleted at the
                            // end of the batch.
                            string fileName = settings.LastFileNameLoaded;
                            if (fileName == null) {
                                fileName = RegistryAccess.GetTemporaryFileName();
                                settings.SaveXmpParams(fileName);
                                temporaryCLFiles.Add(fileName);
                            }
                            args.AppendFormat("-x \"{0}\" ", fileName);
                            if (InputPresets.Count > 1 && preset.Type != CustomSettings.SettingsType.CustomSettings)
                                args.AppendFormat("-xn \"{0}\" ", presetName);
                        }

                    }
                }
            }

            // The processor count and -tr are always passed, whatever the other settings are.
            args.AppendFormat("-mp {0} ", RegistryAccess.NumberOfProcessorsToUse);

            if (useTMO) {
                maxLocalProgress++;
                args.AppendFormat("{0} ", "-3");
            }

            if (HdrGenerationSettings != null) {
                // Entered EV spacing is written with two decimals: Enter gives "-e 1.50" and
                // EnterForce gives "-ef 1.50".
                if (HdrGenerationSettings.ForceEvSpacing == (int)EEVChoiceType.Enter)
                    args.AppendFormat("{0} {1:F2} ", "-e", HdrGenerationSettings.DefaultEV);
                if (HdrGenerationSettings.ForceEvSpacing == (int)EEVChoiceType.EnterForce)
                    args.AppendFormat("{0}f {1:F2} ", "-e", HdrGenerationSettings.DefaultEV);

                if (HdrGenerationSettings.ReduceChromaticAberrations)
                    args.AppendFormat("{0} ", "-ca");

                if (!HdrGenerationSettings.ReduceNoise.Equals(ENoiseReductionType.None)) {
                    int noiseReductionStrength = 0;
                    maxLocalProgress++;
                    // Noise-reduction mode becomes the digit after -no: EnhanceDetails and any
                    // unlisted value give 0, Natural gives 1, Strong gives 2 and ByExposureFrame
                    // gives 9, so Strong yields "-no2". The strength always follows with -nr.
                    switch (HdrGenerationSettings.ReduceNoise) {
                        case ENoiseReductionType.EnhanceDetails:
                        default:
                            noiseReductionStrength = 0;
                            break;
                        case ENoiseReductionType.Natural:
                            noiseReductionStrength = 1;
                            break;
                        case ENoiseReductionType.Strong:
                            noiseReductionStrength = 2;
                            break;
                        case ENoiseReductionType.ByExposureFrame:
                            noiseReductionStrength = 9;
                            break;
                    }
                    args.AppendFormat("{0} ", "-no" + noiseReductionStrength.ToString());
                    args.AppendFormat("{0} {1} ", "-nr", HdrGenerationSettings.NoiseReductionStrength);
                }

                if (HdrGenerationSettings.CurveType.Equals(ECurveType.VirtualSensor))
                    args.AppendFormat("{0} 1 ", "-cu");

                if (HdrGenerationSettings.StripByStrip)
                    args.AppendFormat("{0} ", "-mh");

                // White balance is passed when the temperature is positive or exactly -1; zero and
                // any other negative value leave it out.
                if (HdrGenerationSettings.ColorTemperature > 0 || HdrGenerationSettings.ColorTemperature == -1)
                    args.AppendFormat("{0} {1} ", "-wb", HdrGenerationSettings.ColorTemperature);

                // sRGB is left out, and any other colour space is passed as its integer value.
                if (HdrGenerationSettings.OutputColorSpace != (int)EColorSpaceType.sRGB)
                    args.AppendFormat("{0} {1} ", "-co", (int)HdrGenerationSettings.OutputColorSpace);


                if (HdrGenerationSettings.AutoLensCorrection)
                    args.AppendFormat("{0} ", "-lc");

                if (!String.IsNullOrEmpty(HdrGenerationSettings.CompatibleLens))
                    args.AppendFormat("{0} \"{1}\" ", "-lclens", HdrGenerationSettings.CompatibleLens.Replace("\"", ""));

                if (HdrGenerationSettings.DeghostingEnabled) {
                    // Movement deghosting needs a strength above zero. Retouched-image deghosting
                    // needs the mask that StartBatchProcess saved earlier; without it, no
                    // deghosting options are written.
                    if (HdrGenerationSettings.GhostingType == EGhostingType.Movement && HdrGenerationSettings.DeghostingStrength > 0) {
                        args.AppendFormat("{0} {1} ", "-g", HdrGenerationSettings.DeghostingStrength);
                        args.AppendFormat("{0} {1} ", "-go", HdrGenerationSettings.DeghostingBaseExposure);
                    } else if (HdrGenerationSettings.GhostingType == EGhostingType.RetouchedImage) {
                        if (savedGhostMaskBitmap != null) {
                            args.AppendFormat("{0} \"{1}\" ", "-gmf", savedGhostMaskBitmap);
                            args.AppendFormat("{0} {1} ", "-gmw", savedGhostMaskWidth);
                            args.AppendFormat("{0} {1} ", "-gmh", savedGhostMaskHeight);
                            args.AppendFormat("{0} {1} ", "-gmn", savedGhostMaskNumImages);
                        }
                    }
                }
            }

            // The alignment type is shifted by one, so enum value 0 gives "-a1". The crop and save
            // letters follow with no space between them, as in "-a1ns".
            if (AlignImages) {
                maxLocalProgress++;
                args.AppendFormat("{0}",
                    "-a" + ((int)AlignmentType + 1));

                // When NoCrop and SaveAlignedOutput are both set, this appends "ns" and the other
                // checks are skipped.
                if (NoCrop && SaveAlignedOutput)
                    args.Append("ns");
                else if (NoCrop)
                    args.Append("n");
                else if (SaveAlignedOutput)
                    args.Append("s");

                args.Append(" ");

                // A zero proportion falls back to 0.12. The value is then multiplied by 100, so
                // 0.12 is passed as about 12.
                float maxShiftProportion = AlignmentMaxShiftProportion;
                if (maxShiftProportion == 0.0f) {
                    maxShiftProportion = 0.12f;
                }
                maxShiftProportion *= 100;

                args.AppendFormat("{0} {1} ", "-am", maxShiftProportion);
            }

            args.AppendFormat("{0} ", "-tr");

            if (MiscUtils.StringIsSet(RegistryAccess.TagKeyword))
                args.AppendFormat("{0} \"{1}\" ", "-k", RegistryAccess.TagKeyword.Replace("\"", ""));

            int quality = (int)RegistryAccess.DemosaicingQuality;
            if (quality > 0)
                args.AppendFormat("{0} {1} ", "-r", quality);

            // All four contrast values are passed together whenever any of them is positive,
            // including the zero ones.
            if (this.ContrastDarks > 0 || this.ContrastShadows > 0 || this.ContrastHighlights > 0 || this.ContrastLights > 0) {
                args.AppendFormat(" {0} {1}", "-ch", ContrastHighlights);
                args.AppendFormat(" {0} {1}", "-cl", ContrastLights);
                args.AppendFormat(" {0} {1}", "-cs", ContrastShadows);
                args.AppendFormat(" {0} {1} ", "-cd", ContrastDarks);
            }

            // Radius and threshold are passed only with a positive sharpen amount.
            if (this.SharpenAmount > 0) {
                args.AppendFormat(" {0} {1}", "-sa", SharpenAmount);
                args.AppendFormat(" {0} {1}", "-sr", SharpenRadius);
                args.AppendFormat(" {0} {1} ", "-st", SharpenThreshold);
            }

            args.Append(" ");

            // Resizing needs both edges above zero; the proportional flag is written as 1 or 0.
            if (this.ResizeShortEdge > 0 && this.ResizeLongEdge > 0) {
                args.AppendFormat("{0} {1} {2} {3} ", "-rs", this.ResizeLongEdge, this.ResizeShortEdge,
                    this.ResizeShortEdgeProportionally ? 1 : 0);
            }

            // A new size file is made for every set, because BuildArguments runs once per set;
            // StartBatchProcess reads it right after the set finishes.
            if (ApplySmallestCropToAllImages) {
                tempSizeFileName = RegistryAccess.GetTemporaryFileName();
                temporaryCLFiles.Add(tempSizeFileName);
                args.AppendFormat(" {0} \"{1}\" ", "-ofdf", tempSizeFileName);
            }

            bool needFolderDecomposition = false;
            bool isNumberImage = false;
            bool isNamingSuffix = false;

            // A non-empty suffix switches -n to -ns, and the quoted suffix follows the naming
            // digit.
            if (namingSuffix != null && namingSuffix.Length > 0) {
                args.Append("-ns");
                isNamingSuffix = true;
            } else
                args.Append("-n");
            args.Append(" ");

            // Naming digits: FirstImage 0, SetNumberStartLong 1, SetNumberStartShort 2,
            // SetNumberEndLong 3, SetNumberEndShort 4, FirstImageDontConcatenate 5, FolderName 9.
            switch (NamingType) {
                case ENamingType.FirstImage:
                    args.Append("0");
                    break;
                case ENamingType.FirstImageDontConcatenate:
                    args.Append("5");
                    break;
                case ENamingType.SetNumberStartShort:
                    args.Append("2");
                    isNumberImage = true;
                    break;
                case ENamingType.SetNumberStartLong:
                    args.Append("1");
                    isNumberImage = true;
                    break;
                case ENamingType.SetNumberEndShort:
                    args.Append("4");
                    isNumberImage = true;
                    break;
                case ENamingType.SetNumberEndLong:
                    args.Append("3");
                    isNumberImage = true;
                    break;
                case ENamingType.FolderName:
                    args.Append("9");
                    needFolderDecomposition = true;
                    break;
            }
            args.Append(" ");

            if (isNamingSuffix)
                args.AppendFormat("\"{0}\" ", namingSuffix.Replace("\"", ""));
            // The set number passed is one-based, so the first set (index 0) gives "-q 1".
            if (isNumberImage)
                args.AppendFormat("{0} {1} ", "-q", (currentSetNumber + 1));
            // The folder name comes from the first image of the current set.
            if (needFolderDecomposition) {
                args.AppendFormat("{0} \"{1}\" ", "-o",
                    FileUtils.GetImmediateFolderName(inputImages[indexImage]));
            }

            if (LdrBits > 0)
                args.AppendFormat("{0} {1} ", "-bi", LdrBits);

            // The default HDR format adds nothing; EXR, 32-bit TIFF and 32-bit DNG each add -h
            // with a format word, and DNG also adds -hn. DeleteHdr replaces all of this with "-h
            // remove".
            if (!DeleteHdr) {
                if (HdrSaveType == EImageFormatType.EXR)
                    args.AppendFormat("{0} {1} ", "-h", "exr");
                else if (HdrSaveType == EImageFormatType.TIFF_32)
                    args.AppendFormat("{0} {1} ", "-h", "tif32");
                else if (HdrSaveType == EImageFormatType.DNG_32) {
                    args.AppendFormat("{0} {1} {2} ", "-h", "dng32", "-hn");
                }
            }

            if (DeleteHdr)
                args.AppendFormat("{0} {1} ", "-h", "remove");

            // JPEG quality is written only for JPEG output below or above 100; the default of 100
            // is left out.
            if (LdrSaveType.Equals(EImageFormatType.JPEG) && !(JpegQuality == 100)) {
                args.AppendFormat("{0} {1} ", "-j", JpegQuality);
            }

            // TIFF maps to "tif", DNG to "dng", and every other LDR type to "jpg".
            args.AppendFormat("{0} {1} ", "-s", (LdrSaveType.Equals(EImageFormatType.TIFF) ? "tif" : (LdrSaveType.Equals(EImageFormatType.DNG) ? "dng" : "jpg")));

            // A temporary folder is passed only when it differs from the system temporary path,
            // with its trailing backslash removed so the quoted value doesn't end in one.
            string tempDirectory = RegistryAccess.TemporaryDirectory;
            if (!tempDirectory.Equals(Path.GetTempPath())) {
                if (tempDirectory.EndsWith("\\"))
                    tempDirectory = tempDirectory.Substring(0, tempDirectory.Length - 1);
                args.AppendFormat("{0} \"{1}\" ", "-sd", tempDirectory);
            }

            // An extra backslash is written before the closing quote of the output folder, which
            // GetCurrentOutputPath normally already ends with a backslash.
            args.AppendFormat("{0} \"{1}\\\" ", "-d", GetCurrentOutputPath());

            return args.ToString();
        }

        /// <summary>
        /// Quotes each file of the current set. Indices past the end of inputImages are skipped, so
        /// a last set whose count runs past the list uses only the images that exist.
        /// </summary>
        protected string GetCurrentFiles() {
            StringBuilder files = new StringBuilder();
            for (int j = indexImage; j < (indexImage + numberOfImagesInSet[currentSetNumber]); j++) {
                if (j < inputImages.Length)
                    files.AppendFormat("\"{0}\" ", inputImages[j]);
            }
            return files.ToString();
        }

        /// <summary>
        /// Matches only the ".tiff" and ".TIFF" endings, so ".tif" files count as non-TIFF. An
        /// empty set returns true.
        /// </summary>
        protected bool CurrentFilesAreTIFF {
            get { 
                bool areTIFF = true;
                for (int j = indexImage; j < (indexImage + numberOfImagesInSet[currentSetNumber]); j++) {
                    if (!inputImages[j].EndsWith(".tiff") && !inputImages[j].EndsWith(".TIFF")) {
                        areTIFF = false;
                        break;
                    }
                }
                return areTIFF;
            }
        }

        protected string GetCurrentInputPath() {
            return FileUtils.GetFilePath(inputImages[indexImage]);
        }

        /// <summary>
        /// With relative output, the folder of the set's first image gets a backslash if it lacks
        /// one, and then OutputPath is appended: "D:\shots" and "HDR\" give "D:\shots\HDR\".
        /// </summary>
        protected string GetCurrentOutputPath() {
            if (outputRelativeToSource) {
                string rootPath = FileUtils.GetFilePath(inputImages[indexImage]);
                if (!rootPath.EndsWith("\\"))
                    rootPath += "\\";
                rootPath += OutputPath;
                return rootPath;
            }
            else {
                return OutputPath;
            }
        }

        /// <summary>
        /// Returns the first *.xmp file in the folder that loads as settings for the given method.
        /// Files that throw while loading are skipped, and null is returned when none loads.
        /// </summary>
        protected string SearchForXMPFile(string folder, EToneMappingMethod method) {
            ArrayList listXMPFiles = new ArrayList();

            string[] filesInFolder = System.IO.Directory.GetFiles(folder, "*.xmp");
            ToneMappingSettings temp = new ToneMappingSettings(method);
            foreach (string fileName in filesInFolder) {
                try {
                    temp.LoadXmpParams(fileName);
                    return fileName;
                } catch (Exception) {
                    continue;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the outputDirs keys whose flag equals withOutput, so true lists folders that
        /// received output and false lists folders that stayed empty.
        /// </summary>
        protected string[] GetFolderList(bool withOutput) {
            ArrayList list = new ArrayList();
            foreach (string key in outputDirs.Keys) {
                if ((bool)outputDirs[key] == withOutput) {
                    list.Add(key);
                }
            }
            return (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// Estimates the relative cost of a set. Take 3 images with alignment and Natural noise
        /// reduction, no deghosting and no aberration fix: 60 + 100 + 100 × Math.Round(1.5) = 60 +
        /// 100 + 200 = 360. Math.Round rounds halves to even, so 5 images give 2.5 → 2.
        /// HdrGenerationSettings must not be null.
        /// </summary>
        protected int ProgressWeightingForSet(int numInSet) {
            int weight = 20 * numInSet;
            if (AlignImages)
                weight += 100;
            if (HdrGenerationSettings.DeghostingEnabled && HdrGenerationSettings.DeghostingStrength > 0)
                weight += 100;
            switch (HdrGenerationSettings.ReduceNoise) {
                case ENoiseReductionType.Strong:
                    weight += 100 * numInSet;
                    break;
                case ENoiseReductionType.Natural:
                    weight += 100 * (int)Math.Round((double)numInSet / 2.0);
                    break;
                case ENoiseReductionType.EnhanceDetails:
                    weight += 100 * (numInSet / 2);
                    break;
                case ENoiseReductionType.ByExposureFrame:
                    weight += 100;
                    break;
            }

            if (HdrGenerationSettings.ReduceChromaticAberrations)
                weight += 100;

            return weight;
        }

        /// <summary>
        /// Builds the full command line by calling BuildArguments, so the set indices must already
        /// point at the set to run. Standard output is redirected for ReadOutput, which requires
        /// UseShellExecute to be false.
        /// </summary>
        protected void InitProcess() {
            procPhotomatixCL = new Process();
            procPhotomatixCL.StartInfo.FileName = string.Format("{0}PhotomatixCL.exe",
                RegistryAccess.MainApplicationPath);
            procPhotomatixCL.StartInfo.WorkingDirectory = RegistryAccess.MainApplicationPath;
            procPhotomatixCL.StartInfo.Arguments = string.Format("{0} {1} ", BuildArguments(), GetCurrentFiles());
            NotifyProgress("Command: PhotomatixCL " + procPhotomatixCL.StartInfo.Arguments, ELoggingType.Process);
            System.Console.WriteLine("Command: " + procPhotomatixCL.StartInfo.Arguments);
            procPhotomatixCL.StartInfo.UseShellExecute = false;
            procPhotomatixCL.StartInfo.CreateNoWindow = true;
            procPhotomatixCL.StartInfo.RedirectStandardOutput = true;
        }

        /// <summary>
        /// Fills {0} with the image count of the set and {1} with the file name of its first image.
        /// Both indices are clamped to the last valid entry, so a call after the last set still
        /// formats.
        /// </summary>
        private string FormatNumberFileName(string text) {
            // Clamp the indices to the last image and the last set
            int index = indexImage;
            if (index >= inputImages.Length)
                index = inputImages.Length - 1;
            int set = currentSetNumber;
            if (set >= numberOfImagesInSet.Length)
                set = numberOfImagesInSet.Length - 1;
            return string.Format(text, numberOfImagesInSet[set], FileUtils.GetFileOnly(inputImages[index]));
        }
        private string FormatStripProcess(string text) {
            return string.Format(text, stripNumber);
        }

        /// <summary>
        /// Turns one output code into a progress message and, for most stage codes, one step of
        /// local progress. Tone-mapping and blending codes use the subcode as an index into
        /// presetNames and presetIsBuiltin, so it must be below the number of presets that
        /// BuildArguments registered for this set.
        /// </summary>
        protected void TreatCode(int code, int subcode) {
            string text = null;
            int numberImage = 0;

            // Folds the whole strip range onto CodeStripProcess after saving the strip number, so
            // the switch needs only one case for it.
            if ((code >= CodeStripProcess) && (code < (CodeStripProcess + 500))) {
                stripNumber = code - CodeStripProcess;
                code = CodeStripProcess;
            }
            switch (code) {
                case CodeProcessRaw:
                    text = LocalText.TextTxtRaw;
                    ProgressLocal++;
                    break;
                case CodeAlign:
                    text = LocalText.TextMsgBatchAlign;
                    ProgressLocal++;
                    break;
                case CodeNoiseReduction:
                    text = LocalText.TextMsgBatchReducingNoise;
                    ProgressLocal++;
                    break;
                case CodeStripGenerateHdr:
                    text = LocalText.TextMsgBatchStripHdri;
                    ProgressLocal++;
                    break;
                // Strip messages don't advance local progress, because the number of strips isn't
                // counted in maxLocalProgress.
                case CodeStripProcess:
                    text = LocalText.TextMsgBatchStripProcess;
                    break;
                case CodeGenerateHdr:
                    text = LocalText.TextMsgBatchHdri;
                    ProgressLocal++;
                    break;
                case CodeToneMapDE:
                    numberImage = PhotomatixConstants.ToneMappingMethodDetailsEnhancer;
                    ProgressLocal++;
                    break;
                case CodeToneMapTC:
                    numberImage = PhotomatixConstants.ToneMappingMethodToneCompressor;
                    ProgressLocal++;
                    break;
                case CodeToneMapContrastOptimizer:
                    numberImage = PhotomatixConstants.ToneMappingMethodContrastOptimizer;
                    ProgressLocal++;
                    break;
                case CodeToneMapToneBalancer:
                    numberImage = PhotomatixConstants.ToneMappingMethodToneBalancer;
                    ProgressLocal++;
                    break;
                case CodeBlendingAverage:
                    numberImage = PhotomatixConstants.ToneMappingMethodAverage;
                    ProgressLocal++;
                    break;
                case CodeBlendingAdjust:
                    numberImage = PhotomatixConstants.ToneMappingMethodAdjust;
                    ProgressLocal++;
                    break;
                case CodeBlendingRealistic:
                    numberImage = PhotomatixConstants.ToneMappingMethodRealistic;
                    ProgressLocal++;
                    break;
                case CodeBlendingAuto:
                    numberImage = PhotomatixConstants.ToneMappingMethodAuto;
                    ProgressLocal++;
                    break;
                case CodeBlendingIntensive:
                    numberImage = PhotomatixConstants.ToneMappingMethodIntensive;
                    ProgressLocal++;
                    break;
                case CodeAtLeastOneOutputOK:
                    text = null;
                    outputDirs[GetCurrentOutputPath()] = true;
                    break;
                default:
                    break;
            }
            // Codes with no text and no method, such as 5000 and unknown codes, produce no
            // message.
            if ((text != null) || numberImage != 0) {
                string processkind = null;
                if (numberImage != 0) {
                    // Built-in and custom presets use different message templates, and both are
                    // filled with the preset name at the subcode index.
                    if (presetIsBuiltin[subcode]) {
                        text = LocalText.TextMsgBatchProcessingWithPreset;
                        processkind = presetNames[subcode];
                    } else {
                        text = LocalText.TextMsgBatchProcessingWith;
                        processkind = presetNames[subcode];
                    }
                }
                if (processkind != null) {
                    text = string.Format(text, processkind);
                } else {
                    // Strip messages are filled with the strip number; other stage messages get
                    // the set's image count and first file name.
                    if (code == CodeStripProcess)
                        text = FormatStripProcess(text);
                    else text = FormatNumberFileName(text);
                }
                NotifyProgress(text, ELoggingType.Update);
            }
        }

        /// <summary>
        /// Logs the exit, stores the code in LastReturnCode, and adds a readable error message only
        /// for negative codes. An unlisted negative code is still reported, with an empty
        /// description.
        /// </summary>
        private void TreatReturnCode(int code) {
            NotifyProgress(String.Format("---Quitting process #{0} exit code is: {1}. Process really terminated: {2}", currentSetNumber, procPhotomatixCL.ExitCode, procPhotomatixCL.HasExited), ELoggingType.Process);
            lastReturnCode = code;
            if (code < 0) {
                string errorKindText = null;
                switch (code) {
                    case -43:
                    case -42:
                    case -41:
                    case -40:
                    // Out-of-memory codes give a plain message on a 64-bit platform. On 32-bit
                    // they suggest strip-by-strip processing, and also converting to TIFF first,
                    // unless strip mode is already on.
                    case -4:
                        if (RegistryAccess.IsPlatform64Bits) {
                            errorKindText = LocalText.TextMsgOutOfMemoryBatch;
                        } else {
                            if (HdrGenerationSettings.StripByStrip) {
                                errorKindText = LocalText.TextMsgOutOfMemoryBatch;
                            } else if (CurrentFilesAreTIFF) {
                                errorKindText = LocalText.TextMsgOutOfMemoryBatchUseStrip;
                            } else {
                                errorKindText = LocalText.TextMsgOutOfMemoryBatchConvertUseStrip;
                            }
                        }
                        break;
                    case -105:
                        errorKindText = LocalText.TextMsgBatchStripJpeg;
                        break;
                    case -107:
                        errorKindText = LocalText.TextMsgBatchStripAlignErr;
                        break;
                    case -111:
                        errorKindText = LocalText.TextMsgBatchErrev;
                        break;
                    case -110:
                        errorKindText = LocalText.TextMsgBatchErrinfo;
                        break;
                    case -113:
                        errorKindText = LocalText.TextMsgBatchErrload;
                        break;
                    case -201:
                        errorKindText = LocalText.TextMsgBatchErrsize;
                        break;
                    case -301:
                        errorKindText = LocalText.TextMsgBatchErrcomp;
                        break;
                    case -302:
                        errorKindText = LocalText.TextMsgBatchErrzip;
                        break;
                    case -104:
                        errorKindText = LocalText.TextMsgBatchRaw2;
                        break;
                    case -112:
                        errorKindText = LocalText.TextMsgBatchErrload;
                        break;
                    case -202:
                        errorKindText = LocalText.TextMsgBatchChan;
                        break;
                    case -203:
                        errorKindText = LocalText.TextMsgBatchDepth;
                        break;
                    case -1300:
                        errorKindText = LocalText.TextUnsupportedDNGBatch;
                        break;
                    default:
                        break;
                }
                NotifyProgress(string.Format("{0} {1}\n{2}", LocalText.TextMsgBatchErrCode, code, errorKindText),
                    ELoggingType.Update);
            }
        }

        /// <summary>
        /// Runs on the asynchronous delegate thread, so TreatCode and the progress events it raises
        /// run off the batch thread. A line whose first space-separated token is an integer goes to
        /// TreatCode, with the second token as subcode; a line with more than two tokens gets
        /// subcode 0. Other lines are logged, and an exception logs a message and stops reading.
        /// </summary>
        protected void ReadOutput(StreamReader reader) {
            try {
                string line = reader.ReadLine();
                string[] numbers;
                while (line != null && reader != null) {
                    int result = 0;
                    int rv = 0;
                    numbers = line.Split(' ');
                    if (int.TryParse(numbers[0], out result)) {
                        if (numbers.Length == 2)
                            int.TryParse(numbers[1], out rv);
                        TreatCode(result, rv);
                    } else
                        NotifyProgress(String.Format("Output PhotomatixCL: {0}", line), ELoggingType.Process);
                    line = reader.ReadLine();
                }
            } catch (Exception ex) {
                NotifyProgress("*** Error in read output: " + ex.Message, ELoggingType.Process);
            }
        }

        /// <summary>
        /// Stops the loop before its next set and kills the running child. An exception, for
        /// example when the process exits between the check and Kill, is ignored.
        /// </summary>
        public void StopBatch() {
            cancelled = true;
            try {
                if (procPhotomatixCL != null && !procPhotomatixCL.HasExited)
                    procPhotomatixCL.Kill();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Runs one set to completion on the calling thread. The output folder is registered as
        /// empty unless it is already known, so a folder that earlier sets populated stays true.
        /// </summary>
        protected void StartProcess() {
            string outputPath = GetCurrentOutputPath();
            System.Console.WriteLine("Output path: " + GetCurrentOutputPath());
            cancelled = false;

            InitProcess();

            if (!outputDirs.ContainsKey(outputPath))
                outputDirs[GetCurrentOutputPath()] = false;
            ProgressLocal = 0;
            try {
                try {
                    procPhotomatixCL.Start();
                    System.Console.WriteLine("Started PhotomatixCL");
                    MiscUtils.Process2Monitor = procPhotomatixCL;
                    ReadOutputDelegate readOutputFunc = ReadOutput;
                    // Reading standard output at the same time as waiting keeps the child from
                    // blocking on a full output pipe.
                    IAsyncResult readOutputResult = readOutputFunc.BeginInvoke(procPhotomatixCL.StandardOutput, null,
                        null);
                    procPhotomatixCL.WaitForExit();
                    // A Unix exit status keeps only the low byte, so a negative code comes back
                    // from it sign-extended (codes below -128 can't pass).
                    TreatReturnCode(Environment.OSVersion.Platform == PlatformID.Unix ? (sbyte)procPhotomatixCL.ExitCode : procPhotomatixCL.ExitCode);
                    // Waiting for the reader makes sure every code, including 5000, is handled
                    // before the next set starts and before outputDirs is checked.
                    readOutputResult.AsyncWaitHandle.WaitOne();
                } catch (Exception e) {
                    NotifyProgress("** Error occured during batch: " + e.Message, ELoggingType.Process);
                    Console.WriteLine("Got exception starting batch: " + e + "\r\n" + e.StackTrace);
                    string eMsg = e.Message;
                }
            } finally {
                // The process is disposed and set to null whatever happens, and a collection of
                // its generation is forced before the next set.
                NotifyProgress(String.Format("\t\tMem used: {0}", MiscUtils.maxProcessMemory), Photomatix.Misc.ELoggingType.Process);
                MiscUtils.Process2Monitor = null;
                procPhotomatixCL.Dispose();
                int procGeneration = GC.GetGeneration(procPhotomatixCL);
                procPhotomatixCL = null;
                GC.Collect(procGeneration);
            }

        }

        /// <summary>
        /// Batch driver: computes the progress weights, saves the ghost mask once, runs the sets in
        /// order, applies the smallest-crop pass, saves settings and reports a final message.
        /// Exceptions from one set are handled inside StartProcess, so the loop goes on to the next
        /// set.
        /// </summary>
        protected void StartBatchProcess() {
            long totalProgressWeight = 0;

            // Summed in a long. If the total exceeds Int32.MaxValue, each set counts as 1 and the
            // maximum becomes the number of sets; three sets weighing 360 each give a maximum of
            // 1080 otherwise.
            foreach (int numInSet in numberOfImagesInSet)
                totalProgressWeight += ProgressWeightingForSet(numInSet);

            bool overflows = totalProgressWeight > Int32.MaxValue;
            if (overflows) {
                totalProgressWeight = NumberOfImagesInSet.Length;
            }
            outputDirs = new Hashtable();

            if (FindDetailsEnhancerSettingsFromFile)
                folderXMPDEFiles = new Hashtable();
            if (FindToneCompressorSettingsFromFile)
                folderXMPTCFiles = new Hashtable();


            // settingsHdr is used directly here and in ProgressWeightingForSet, so
            // HdrGenerationSettings must be assigned. If the mask can't be saved,
            // savedGhostMaskBitmap stays null and retouched deghosting is left out of the command
            // line.
            if (settingsHdr.DeghostingEnabled && settingsHdr.GhostingType == EGhostingType.RetouchedImage && settingsHdr.GhostingMaskFile != null) {
                string tempGhostBitmapMaskFile = RegistryAccess.GetTemporaryFileName();
                if (SaveGhostMaskBitmap(HdrGenerationSettings.GhostingMaskFile, tempGhostBitmapMaskFile, out savedGhostMaskNumImages, out savedGhostMaskWidth, out savedGhostMaskHeight)) {
                    temporaryCLFiles.Add(tempGhostBitmapMaskFile);
                    savedGhostMaskBitmap = tempGhostBitmapMaskFile;
                }
            }

            string text = String.Empty;
            cancelled = false;

            try {
                int numberOfSets = numberOfImagesInSet.Length;
                maxGlobalProgress = (int)totalProgressWeight;

                indexImage = 0;

                ProgressGlobal = 0;

                if (ApplySmallestCropToAllImages) {
                    hdrSizes = new Dictionary<Size, Size>();
                    ldrSizes = new Dictionary<Size, Size>();
                    imagesToResize = new List<PhotoImage[]>();
                }

                string setText = LocalText.TextMsgBatchLoading;
                for (currentSetNumber = 0; currentSetNumber < numberOfSets && !cancelled; currentSetNumber++) {
                    NotifyProgress(FormatNumberFileName(setText), ELoggingType.Update);
                    // A mask with more images than the current set ends the batch at once. The
                    // finally block still deletes the temporary files, but the final message below
                    // is skipped.
                    if (savedGhostMaskBitmap != null && savedGhostMaskNumImages > NumberOfImagesInSet[currentSetNumber]) {
                        NotifyProgress(String.Format(LocalText.TextMsgBatchErrTooManyMaskImgs, savedGhostMaskNumImages, NumberOfImagesInSet[currentSetNumber]), ELoggingType.Update);
                        return;
                    }
                    StartProcess();
                    // Merges this set's reported crop sizes by input size. If 4000x2600 is already
                    // stored and 3990x2610 arrives, the entry becomes 3990x2600.
                    if (ApplySmallestCropToAllImages) {
                        StreamReader reader = new StreamReader(tempSizeFileName);
                        string sizeLine = reader.ReadLine().Trim();
                        string[] sizeStrings = sizeLine.Split(" ".ToCharArray());
                        if (sizeStrings.Length == 4) {
                            Size hdrSize = new Size(Int32.Parse(sizeStrings[0]), Int32.Parse(sizeStrings[1]));
                            Size ldrSize = new Size(Int32.Parse(sizeStrings[2]), Int32.Parse(sizeStrings[3]));
                            string inputImageFile = inputImages[indexImage];
                            PhotoImage inputImage = new PhotoImage(inputImageFile, false);
                            Size imageSize = inputImage.Size;
                            if (!hdrSizes.ContainsKey(imageSize)) {
                                hdrSizes[imageSize] = hdrSize;
                                ldrSizes[imageSize] = ldrSize;
                            }
                            else {
                                hdrSizes[imageSize] = new Size(Math.Min(hdrSize.Width, hdrSizes[imageSize].Width), Math.Min(hdrSize.Height, hdrSizes[imageSize].Height));
                                ldrSizes[imageSize] = new Size(Math.Min(ldrSize.Width, ldrSizes[imageSize].Width), Math.Min(ldrSize.Height, ldrSizes[imageSize].Height));
                            }
                            List<PhotoImage> imagesToResizeForSize = new List<PhotoImage>();
                            imagesToResizeForSize.Add(inputImage);
                            // The remaining lines list the outputs. Only non-empty paths that
                            // exist are kept, grouped behind the input image at index 0 of the
                            // array.
                            while (!reader.EndOfStream) {
                                string resultFile = reader.ReadLine();
                                if (resultFile != null)
                                    resultFile = resultFile.Trim();
                                if (!String.IsNullOrEmpty(resultFile) && File.Exists(resultFile)) {
                                    PhotoImage resultImage = new PhotoImage(resultFile, false);
                                    imagesToResizeForSize.Add(resultImage);
                                    
                                }
                            }
                            imagesToResize.Add(imagesToResizeForSize.ToArray());
                        }
                        reader.Close();
                    }
                    // Advancing indexImage here, before the loop increments currentSetNumber,
                    // keeps the two fields pointing at the same set.
                    indexImage += numberOfImagesInSet[currentSetNumber];
                    ProgressGlobal += overflows ? 1 : (int)ProgressWeightingForSet(numberOfImagesInSet[currentSetNumber]);
                }
                // Cancellation takes precedence; otherwise, a batch in which no folder received
                // output is reported as having no output.
                if (cancelled) {
                    text = LocalText.TextMsgBatchStop;
                } else {
                    if (PopulatedOutputFolders.Length == 0) {
                        text = LocalText.TextMsgBatchEndNoOutput;
                    } else {
                        // Each output is cropped from the top-left corner to the smallest size
                        // recorded for its input image's size. 32-bit outputs use the HDR size and
                        // all others the LDR size, and outputs already at that size are only
                        // disposed.
                        if (ApplySmallestCropToAllImages) {
                            foreach (PhotoImage[] imagesForSize in imagesToResize) {
                                if (imagesForSize != null) {
                                    if (imagesForSize.Length > 1) {
                                        PhotoImage inputImage = imagesForSize[0];
                                        for (int i = 1; i < imagesForSize.Length; i++) {
                                            PhotoImage imageToResize = imagesForSize[i];
                                            bool isHdr = imageToResize.BitsPerSample == 32;
                                            Size sizeToApply = isHdr ? hdrSizes[inputImage.Size] : ldrSizes[inputImage.Size];
                                            if (sizeToApply != imageToResize.Size) {
                                                NotifyProgress(String.Format(LocalText.TextBatchReportApplySmallestCrop, imageToResize.ShortFileName, sizeToApply.Width, sizeToApply.Height), ELoggingType.Update);
                                                imageToResize.LoadBuffer(false);
                                                Rectangle cropRect = new Rectangle(Point.Empty, sizeToApply);
                                                PBuffer newImageBuffer = null;
                                                if (isHdr) {
                                                    newImageBuffer = MemoryManager.AllocOptimal(sizeToApply.Width * sizeToApply.Height * 4, false);
                                                    InteropPM.Extract_Zoom(0, imageToResize.Width, imageToResize.Height, imageToResize.SamplesPerPixel, imageToResize.RowStride, 
                                                        PhotomatixLib.CalcRowStride(sizeToApply.Width, imageToResize.SamplesPerPixel), cropRect.Width, cropRect.Height, cropRect.X, cropRect.Y,
                                                        imageToResize.ImageBuffer, newImageBuffer);
                                                } else
                                                    newImageBuffer = InteropWrapper.GetCroppedImage(imageToResize, cropRect);
                                                imageToResize.ImageBuffer.Dispose();
                                                imageToResize.ImageBuffer = newImageBuffer;
                                                imageToResize.Size = sizeToApply;
                                                // Metadata is taken from the set's input image. A
                                                // non-32-bit file with the DNG extension is saved as
                                                // DNG again.
                                                imageToResize.SourceImageFileForMetaData = inputImage.FileName;
                                                if (Path.GetExtension(imageToResize.FileName) == "." + PhotomatixConstants.DngDefaultExtension && !isHdr)
                                                    imageToResize.ImageFormat = EImageFormatType.DNG;
                                                imageToResize.Save();
                                            }
                                            imageToResize.Dispose();
                                        }
                                        inputImage.Dispose();

                                    }
                                }
                                
                            }
                            imagesToResize.Clear();
                            imagesToResize = null;
                            hdrSizes.Clear();
                            
                            hdrSizes = null;
                            ldrSizes.Clear();
                            ldrSizes = null;
                        }
                        // With relative output, the raw OutputPath is reported; otherwise it is
                        // shown as a formatted URL.
                        string outputFolder;
                        if (OutputRelativeToSource) {
                            outputFolder = outputPath;
                        } else {
                            outputFolder = MiscUtils.UrlToFormattedUrl(MiscUtils.PathToUrl(outputPath));
                        }
                        text = string.Format(LocalText.TextMsgBatchEnd, outputFolder);

                        // Settings are saved only after a batch that finished without cancellation
                        // and produced output.
                        SaveCustomXmpSettings();
                    }
                }
            } catch (SystemException e) {
                string info = e.ToString();
                if (currentSetNumber > 0)
                    text = string.Format(LocalText.TextMsgBatchEnd, outputPath);

                text = LocalText.TextMsgBatchEnderror;
            }
            finally {
                // Runs on every exit path, including the early return for a mask with too many
                // images.
                FileUtils.CleanTempFiles(temporaryCLFiles.ToArray());
                temporaryCLFiles.Clear();
            }

            NotifyProgress(text, ELoggingType.Update);
        }

        /// <summary>
        /// Gives short labels for default preset names and saved XMP file names; method 13 maps to
        /// "2Images", and any unlisted method maps to "Unknown".
        /// </summary>
        private static string NameForMethod(int method) {
            switch (method) {
                case PhotomatixConstants.ToneMappingMethodDetailsEnhancer:
                    return "Enhancer";
                case PhotomatixConstants.ToneMappingMethodToneCompressor:
                    return "Compressor";
                case PhotomatixConstants.ToneMappingMethodContrastOptimizer:
                    return "Optimizer";
                case PhotomatixConstants.ToneMappingMethodToneBalancer:
                    return "Balancer";
                case PhotomatixConstants.ToneMappingMethodAdjust:
                    return "Natural";
                case PhotomatixConstants.ToneMappingMethodIntensive:
                    return "Intensive";
                case 13:
                    return "2Images";
                case PhotomatixConstants.ToneMappingMethodAverage:
                    return "Average";
                case PhotomatixConstants.ToneMappingMethodRealistic:
                    return "Interior";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Writes each settings object as an XMP file in OutputPath, with backslashes turned into
        /// the platform separator. Named settings use name.xmp; unnamed ones are numbered per
        /// method with two digits, so two unnamed Compressor settings give Compressor01.xmp and
        /// Compressor02.xmp. Presets without a Settings object are not added to the list.
        /// </summary>
        private void SaveCustomXmpSettings() {
            if (SaveCustomSettings) {
                Hashtable seenMethods = new Hashtable();
                List<XmpSettings> listOfSettings = new List<XmpSettings>();
                if (inputPresets != null) {
                    // Preview case
                    foreach (CustomSettings preset in inputPresets) {
                        if (preset.Settings != null)
                            listOfSettings.Add(preset.Settings);
                        else {
                            XmpSettings s = new SharedProcessingSettings();
                            s.PresetName = preset.Name;
                        }
                    }
                }
                else {
                    // non-preview case
                    listOfSettings = InputSettings;
                }

                foreach (XmpSettings ss in listOfSettings) {
                    string presetName = ss.PresetName;
                    int method = ss.MethodNumber;
                    if (!String.IsNullOrEmpty(presetName))
                        InteropPM.WriteXmp(Path.Combine(outputPath.Replace('\\', Path.DirectorySeparatorChar), presetName + ".xmp"), method, ss.GetParams());
                    else {
                        if (!seenMethods.Contains(method))
                            seenMethods.Add(method, 1);
                        else
                            seenMethods[method] = (int)seenMethods[method] + 1;
                        presetName = NameForMethod(method);
                        InteropPM.WriteXmp(Path.Combine(outputPath.Replace('\\', Path.DirectorySeparatorChar), string.Format("{0}{1:D2}.xmp", presetName, (int)seenMethods[method])), method, ss.GetParams());
                    }
                }
            }
        }

        private delegate void SpawnDelegate();

        /// <summary>
        /// Returns at once; StartBatchProcess runs on a thread-pool thread, and BatchDone is called
        /// there when it finishes.
        /// </summary>
        public void StartBatch() {
            SpawnDelegate fun = StartBatchProcess;
            fun.BeginInvoke(BatchDone, null);
        }

        public event Photomatix.Misc.PhotomatixEvents.BatchFinishedHandler BatchFinished;

        /// <summary>
        /// Raises BatchFinished with the cancel flag, then the IProcess callback with UserCancelled
        /// or UserCompleted, both on the worker thread. A batch that stopped early for another
        /// reason still reports UserCompleted.
        /// </summary>
        protected void BatchDone(IAsyncResult res) {
            if (BatchFinished != null)
                BatchFinished(cancelled);
            if (notifierCallBack != null)
                notifierCallBack(this, cancelled ? EProcessDoneState.UserCancelled : EProcessDoneState.UserCompleted);
        }

        private ProgressNotifier notifier;

        public ProgressNotifier ProgressMeter {
            get {
                return notifier;
            }
            set {
                notifier = value;
            }
        }

        private ProcessingDoneHandler notifierCallBack;


        /// <summary>
        /// IProcess entry point: stores the callback for BatchDone, then starts the batch without
        /// blocking.
        /// </summary>
        public void StartProcess(ProcessingDoneHandler callBack) {
            notifierCallBack = callBack;
            this.StartBatch();
        }

        public void StopProcessing() {
            this.StopBatch();
        }
    }
}
