/*
 * Holds one laser's measured height and whether that height can be trusted.
 */
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace Scan.DataTypes;

public struct HeightData
{
    public bool Trusted { get; private set; }
    public float HeightInch { get; private set; }

    public void Update(LaserMetaData metaData, int index)
    {
        // An index past the metadata count counts as untrusted, and an untrusted reading keeps the
        // previous HeightInch.
        this.Trusted = index < metaData.Count && metaData.MeasuredHeightTrusted[index];
        if (this.Trusted)
        {
            this.HeightInch = metaData.MeasuredHeight[index];
        }
    }

    public void SetUntrusted() => this.Trusted = false;
}
