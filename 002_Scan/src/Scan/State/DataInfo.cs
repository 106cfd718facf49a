/*
 * Reports the size of the data held by a managed task and converts crop rectangles into the
 * orientation the data is stored in. Every size query calls a task method with out parameters and
 * wraps the pair in a Size. A crop passed in is converted with the current rotate/flip setting and
 * written to the viewer crop in the shared settings. The file-open and 16-bit checks combine
 * temporary settings with whether the task holds any data.
 */
using System.Drawing;
using Size = System.Drawing.Size;
using CtxLog;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.State;

public class DataInfo
{
    private readonly TELSALIA.Logic.TaskWrapper.ManagedTask task;
    private readonly AllSettings settings;

    public DataInfo(TELSALIA.Logic.TaskWrapper.ManagedTask task, AllSettings settings)
    {
        this.task = task;
        this.settings = settings;
    }

    public Size GetDataSize()
    {
        task.GetMemoryDataSize(out int width, out int height);
        return new Size(width, height);
    }

    /// <summary>
    /// Whole-data crop: a 4000x3000 data size becomes the rectangle (0, 0, 4000, 3000), which then
    /// goes through the same rotation conversion as any other crop.
    /// </summary>
    public void SetCrop()
    {
        Size size = GetDataSize();

        SetCrop(new RectangleF
        {
            X = 0,
            Y = 0,
            Width = size.Width,
            Height = size.Height
        });
    }

    public void SetCrop(RectangleF rect)
    {
        Size size = GetDataSize();
        // The rotation comes from the current task's rotate/flip setting at call time. A later
        // change to that setting does not update a crop that is already stored.
        RotationInfo rotationInfo
            = RotateFlipSettingsExtensions.GetRotationInfo(settings.Current.Task.RotateFlip);

        // The rect is converted using the rotation degrees, the mirror flag and the unrotated data
        // size. The converted rectangle is what gets stored, not rect itself.
        RectangleF rotatedRect
            = RotationHelper.ToRotatedCoordinates(
                rect,
                rotationInfo.DegreesRotation,
                rotationInfo.Mirror,
                size);

        Log.WriteLine(
            Log.Level.Debug,
            $"size.Width: {size.Width}, size.Height: {size.Height}, " +
            $"rect.X: {rect.X}, rect.Y: {rect.Y}, rect.Width: {rect.Width}, rect.Height: {rect.Height}, " +
            $"rotatedRect.X: {rotatedRect.X}, rotatedRect.Y: {rotatedRect.Y}, rotatedRect.Width: {rotatedRect.Width}, rotatedRect.Height: {rotatedRect.Height}");

        settings.Current.Viewer.Crop = new RectangleF(rotatedRect.X, rotatedRect.Y, rotatedRect.Width, rotatedRect.Height);
    }

    public Size GetLastSavedImageSize()
    {
        task.GetLastSavedImageSize(out int width, out int height);
        return new Size(width, height);
    }

    public Size GetLastImportImageSize()
    {
        task.GetLastImportImageSize(out int width, out int height);
        return new Size(width, height);
    }

    public bool HasData()
    {
        // Size.IsEmpty is true only when width and height are both zero, so a 0x5 size still
        // counts as data.
        return !GetDataSize().IsEmpty;
    }

    public bool IsFileOpen()
    {
        // Needs both the current-file flag and loaded data. A file entry whose data is not in the
        // task reports false.
        return settings.Temporary.CurrentFile.IsFile && HasData();
    }

    public bool Has16BitInput()
    {
        // When a file is open, the bit depth comes from that file. Otherwise it comes from the
        // ScanAs16Bit scan setting.
        return IsFileOpen()
            ? settings.Temporary.OpenedFile.Is16Bit
            : settings.Current.Task.Scan.ScanAs16Bit;
    }

}
