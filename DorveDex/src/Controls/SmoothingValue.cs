/*
 * Stores a smoothing preset as a light/not-light flag plus a float amount, both set by the
 * constructor and open to change later.
 */
namespace DorveDex.Controls
{
    public class SmoothingValue
    {
        private bool isLight;

        /// <summary>
        /// Indicate if the smooth preset is ligter or not
        /// </summary>
        public bool IsSmoothingLight
        {
            get
            {
                return isLight;
            }
            set
            {
                isLight = value;
            }
        }

        private float smoothingValue;

        /// <summary>
        /// Returns the stored amount whatever IsSmoothingLight holds.
        /// </summary>
        public float LightSmoothing
        {
            get
            {
                return smoothingValue;
            }
            set
            {
                smoothingValue = value;
            }
        }

        public SmoothingValue(bool isLight, float smoothingValue)
        {
            this.isLight = isLight;
            this.smoothingValue = smoothingValue;
        }
    }
}
