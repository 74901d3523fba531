/*
 * Holds two registry-tagged settings for parallel file transforms: an on/off switch and a per-CPU
 * count. The count's setter clamps any assigned value into 1..8 and logs a warning when it clamps,
 * or a debug line when it keeps the value. The switch takes any value.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;

    using TELLERA.Utils.Registry.Serialization;

    public class FileTransformParameters
    {
        #region registry parameters
        /// <summary>
        /// Bounds for NumParallelTransformPerCPU: assigning 0 stores 1, and assigning 20 stores 8.
        /// </summary>
        private const int MAX_NUM_PARALLEL_TRANSFORM_PER_CPU = 8;
        private const int MIN_NUM_PARALLEL_TRANSFORM_PER_CPU = 1;

        [RegistryElement("EnableParallelTransform")]
        public bool EnableParallelTransform
        {
            get
            {
                return _enableParallelTransform;
            }
            set
            {
                _enableParallelTransform = value;
            }
        }

        [RegistryElement("NumParallelTransformPerCPU")]
        public int NumParallelTransformPerCPU
        {
            get
            {
                return _numParallelTransformPerCPU;
            }
            set
            {
                // The lower bound is checked first, then the upper one; an in-range value such as
                // 3 is kept as is.
                if (value < MIN_NUM_PARALLEL_TRANSFORM_PER_CPU)
                {
                    _numParallelTransformPerCPU = MIN_NUM_PARALLEL_TRANSFORM_PER_CPU;
                    _logger.Warn("NumParallelTransformPerCPU is set to minimum of " + MIN_NUM_PARALLEL_TRANSFORM_PER_CPU.ToString());
                }
                else if (value > MAX_NUM_PARALLEL_TRANSFORM_PER_CPU)
                {
                    _numParallelTransformPerCPU = MAX_NUM_PARALLEL_TRANSFORM_PER_CPU;
                    _logger.Warn("NumParallelTransformPerCPU is set to maximum of " + MAX_NUM_PARALLEL_TRANSFORM_PER_CPU.ToString());
                }
                else
                {
                    _numParallelTransformPerCPU = value;
                    _logger.Debug("NumParallelTransformPerCPU is set to " + _numParallelTransformPerCPU.ToString());
                }
            }
        }

        #endregion
        #region member variables
        /// <summary>
        /// These defaults hold until a setter runs: 2 per CPU, with parallel transforms enabled.
        /// </summary>
        private int _numParallelTransformPerCPU = 2;
        private bool _enableParallelTransform = true;

        /// <summary>
        /// A single static logger shared by all instances.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FileTransformParameters));
        #endregion
    }
}
