/*
 * A single shared holder for HDR processing results. It keeps preview and full-resolution pairs of
 * the merged image, the aligned photos, ghost masks and fixed-exposure indices, together with
 * settings and temporary file names. Reset releases the buffers and clears these results so a new
 * merge can start.
 */
using AldeFen;
using AldeFen.Processing.Settings;

namespace DorveDex
{
	class PMHdrImageDocument
	{
		public PhotoImage FinalImageFullResolution
		{
			get;
			set;
		}

		public PhotoImage MergedHdrFullResolution
		{
			get;
			set;
		}

		public PhotoImage MergedHdrForPreview
		{
			get;
			set;
		}

		public Photomatix.Misc.PBuffer AlignedPhotosForPreview
		{
			get;
			set;
		}

		public PhotoImage[] AlignedPhotos
		{
			get;
			set;
		}

		public Photomatix.Misc.PBuffer GhostMaskForPreview
		{
			get;
			set;
		}
		
		public Photomatix.Misc.PBuffer GhostMaskFullResolution
		{
			get;
			set;
		}

		public int[] IndexFixedExpoForPreview
		{
			get;
			set;
		}

		public int[] IndexFixedExpoFullResolution
		{
			get;
			set;
		}

		public XmpSettings GeneratorSettings
		{
			get;
			set;
		}
		
		public string OutputName
		{
			get;
			set;
		}

		public System.Drawing.Size AlignedPhotosFullResolutionSize
		{
			get;
			set;
		}

		public System.Drawing.Size MaxPreviewSize
		{
			get;
			set;
		}

		public Photomatix.Misc.ENoiseReductionType PreviousNoiseReductionType
		{
			get;
			set;
		}

		public string FusionBufferFileName
		{
			get;
			set;
		}

		public string MedianPhotoFileName
		{
			get;
			set;
		}

		public PMHdrImageDocument()
		{
		}

		static PMHdrImageDocument instance;
		/// <summary>
		/// Created on first access; later calls return the same object.
		/// </summary>
		public static PMHdrImageDocument Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PMHdrImageDocument();
				}
				return instance;
			}
		}

		/// <summary>
		/// Disposes each buffer and image before nulling it, so the resources are released and not
		/// just dropped. It leaves AlignedPhotos, OutputName, both sizes and
		/// PreviousNoiseReductionType as they are.
		/// </summary>
		public void Reset()
		{
			if (FinalImageFullResolution != null)
			{
				FinalImageFullResolution.Dispose();
				FinalImageFullResolution = null;
			}
			if (MergedHdrForPreview != null)
			{
				MergedHdrForPreview.Dispose();
				MergedHdrForPreview = null;
			}
			if (MergedHdrFullResolution != null)
			{
				MergedHdrFullResolution.Dispose();
				MergedHdrFullResolution = null;
			}
			if (AlignedPhotosForPreview != null)
			{
				AlignedPhotosForPreview.Dispose();
				AlignedPhotosForPreview = null;
			}
			if (GeneratorSettings != null)
			{
				GeneratorSettings = null;
			}
			if (GhostMaskForPreview != null)
			{
				GhostMaskForPreview.Dispose();
				GhostMaskForPreview = null;
			}
			if (GhostMaskFullResolution != null)
			{
				GhostMaskFullResolution.Dispose();
				GhostMaskFullResolution = null;
			}
			if (IndexFixedExpoForPreview != null)
			{
				IndexFixedExpoForPreview = null;
			}
			if (IndexFixedExpoFullResolution != null)
			{
				IndexFixedExpoFullResolution = null;
			}
			if (MedianPhotoFileName != null)
			{
				MedianPhotoFileName = null;
			}
			RemoveTemporaryFiles();
		}

		/// <summary>
		/// Deletes the fusion file, drops it from the registry's temporary-file list, and sets the
		/// name to empty so that repeat calls do nothing.
		/// </summary>
		public void RemoveTemporaryFiles()
		{
			if (!string.IsNullOrEmpty(FusionBufferFileName))
			{
				Photomatix.Utils.FileUtils.DeleteFile(FusionBufferFileName);
				Photomatix.Misc.RegistryAccess.RemoveTemporaryFile(FusionBufferFileName);
				FusionBufferFileName = string.Empty;
			}
		}
	}
}
