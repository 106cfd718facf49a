/*
 * Holds on/off flags for the Rd options; IsRdPanelDefault reports true when both UseModifiedGamma
 * and Descreen are off, and ignores Enabled and Batch.
 */
namespace Scan.Settings
{
    public class RdSettings
    {
        public bool Enabled { get; set; }
        public bool Batch { get; set; }
        public bool UseModifiedGamma { get; set; }
        public bool Descreen { get; set; }
        public bool IsRdPanelDefault()
        {
            return (UseModifiedGamma == false && Descreen == false);
        }
    }
}
