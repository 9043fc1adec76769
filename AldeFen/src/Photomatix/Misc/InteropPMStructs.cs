namespace Photomatix.Misc
{
    /// <summary>The parameter blocks passed by value to the imaging engine.</summary>
    public static class InteropPMStructs
    {
        public struct dim_param_struct
        {
            public int bpsIn;
            public int bpsOut;
            public int hImage;
            public int wImage;
            public int isBGR;
            public int rowIn;
            public int rowOut;
            public int spp;
            public int colorPlanes;
            public int pluginPS;
        }

        public struct optim_param_struct
        {
            public int nbProc;
            public int readFromDisk;
            public int methodType;
            public string sourceFile;
            public string tempFile0;
            public string tempFile1;
            public string tempFile2;
            public string tempFile3;
            public string tempFile4;
            public string tempFile5;
        }

        /// <summary>
        /// Indices into the 60-float tone-mapping parameter block. Each method reads its own slots:
        /// a slot named for one method is free in the others' settings.
        /// </summary>
        public enum TM
        {
            TM_COMPRESSOR_BRIGHTNESS = 0,
            TM_COMPRESSOR_RANGE_SHIFT = 5,
            TM_GAUSS_BLUR_RADIUS = 6,
            TM_BALANCER_EXPOSE_RESULT = 9,
            TM_BALANCER_BIAS_VALUE = 10,
            TM_BALANCER_NEED_DEFINITION_STEP = 11,
            TM_CONTRAST_OPTIMIZER_DYNAMIC_RANGE = 14,
            TM_ENH_ENABLE_360_PANO = 15,
            TM_BALANCER_SCALING_FLOOR = 17,
            TM_BALANCER_SCALING_CEIL = 18,
            TM_AOI_LEFT = 56,
            TM_AOI_RIGHT = 57
        }
    }

    /// <summary>Error codes of the tone mappers.</summary>
    public enum TMAPPER
    {
        TMAPPER_MEMORY_ERROR = -4
    }
}
