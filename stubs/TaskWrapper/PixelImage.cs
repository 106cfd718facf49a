// Stands in for the maker's task engine, which can't be had: the engine's image in memory
// (1 or 3 channels of 1, 8 or 16 bits) and its files: uncompressed TIFF and BMP written and read by its own code,
// JPEG and PNG handed on to WPF's imaging codecs.
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace TELSALIA.Logic.TaskWrapper;

// One byte per sample for 1 and 8 bits (a 1-bit sample is 0 or 255), two little-endian bytes for 16 bits.
internal sealed class PixelImage(int width, int height, int channels, int bits, int dpi)
{
    public readonly int Width = width, Height = height, Channels = channels, Bits = bits;
    public int Dpi = dpi;
    public byte[] Data = new byte[width * height * channels * (bits == 16 ? 2 : 1)];

    private int PixelBytes => Channels * (Bits == 16 ? 2 : 1);

    public ColorDepthType Depth => (Channels, Bits) switch
    {
        (1, 1) => ColorDepthType.Bw, (1, 8) => ColorDepthType.Gray8, (1, 16) => ColorDepthType.Gray16, (3, 16) => ColorDepthType.Rgb16, _ => ColorDepthType.Rgb,
    };

    // A sample scaled to 0..65535.
    public int Sample(int pixel, int channel)
    {
        int i = pixel * Channels + Math.Min(channel, Channels - 1);
        return Bits == 16 ? Data[2 * i] | Data[2 * i + 1] << 8 : Data[i] * 257;
    }

    public int Luma(int pixel) => (Sample(pixel, 0) * 299 + Sample(pixel, 1) * 587 + Sample(pixel, 2) * 114) / 1000;

    private void Put(int pixel, int channel, int value, int threshold)
    {
        int i = pixel * Channels + channel;
        if (Bits == 16)
        {
            Data[2 * i] = (byte)value;
            Data[2 * i + 1] = (byte)(value >> 8);
        }
        else
            Data[i] = Bits == 1 ? (byte)(value >= threshold * 257 ? 255 : 0) : (byte)(value >> 8);
    }

    public PixelImage Convert(ColorDepthType depth, int threshold)
    {
        var (channels, bits) = depth switch
        {
            ColorDepthType.Bw => (1, 1), ColorDepthType.Gray8 => (1, 8), ColorDepthType.Gray16 => (1, 16), ColorDepthType.Rgb16 => (3, 16), _ => (3, 8),
        };
        if (channels == Channels && bits == Bits)
            return this;
        var result = new PixelImage(Width, Height, channels, bits, Dpi);
        for (int i = 0; i < Width * Height; i++)
            for (int c = 0; c < channels; c++)
                result.Put(i, c, channels == 1 ? Luma(i) : Sample(i, c), threshold);
        return result;
    }

    // Builds an image whose pixel (x, y) is this image's pixel source(x, y); stops early, keeping the rows done, when halt answers true.
    public PixelImage Map(int width, int height, Func<int, int, (int X, int Y)> source, Func<bool>? halt = null)
    {
        var result = new PixelImage(width, height, Channels, Bits, Dpi);
        int n = PixelBytes;
        for (int y = 0; y < height; y++)
        {
            if (halt?.Invoke() == true)
            {
                var done = new PixelImage(width, y, Channels, Bits, Dpi);
                Array.Copy(result.Data, done.Data, done.Data.Length);
                return done;
            }
            for (int x = 0; x < width; x++)
            {
                var (sx, sy) = source(x, y);
                Array.Copy(Data, (sy * Width + sx) * n, result.Data, (y * width + x) * n, n);
            }
        }
        return result;
    }

    public PixelImage Crop(Rectangle area) => Map(area.Width, area.Height, (x, y) => (x + area.X, y + area.Y));

    public PixelImage FlipHorizontal() => Map(Width, Height, (x, y) => (Width - 1 - x, y));

    public PixelImage RotateClockwise() => Map(Height, Width, (x, y) => (y, Height - 1 - x));

    public PixelImage Scale(double factor) => Map(
        Math.Max(1, (int)Math.Round(Width * factor)), Math.Max(1, (int)Math.Round(Height * factor)),
        (x, y) => (Math.Min(Width - 1, (int)(x / factor)), Math.Min(Height - 1, (int)(y / factor))));

    // Writes BMP for bmp, JPEG for jpeg, PNG for png, and an uncompressed TIFF for tiff.
    public void Write(string path, FileFormatType format)
    {
        using var stream = System.IO.File.Create(path);
        if (format is FileFormatType.jpeg or FileFormatType.png)
        {
            WriteCodec(stream, format);
            return;
        }
        using var writer = new BinaryWriter(stream);
        if (format == FileFormatType.bmp)
            WriteBmp(writer);
        else
            WriteTiff(writer);
    }

    private void WriteTiff(BinaryWriter w)
    {
        byte[] data = Data;
        if (Bits == 1)
        {
            int row = (Width + 7) / 8;
            data = new byte[row * Height];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    if (Data[y * Width + x] != 0)
                        data[y * row + x / 8] |= (byte)(0x80 >> (x % 8));
        }
        const int entries = 12, bitsAt = 8 + 2 + entries * 12 + 4, resolutionAt = bitsAt + 6, dataAt = resolutionAt + 16;
        w.Write(0x002A4949);
        w.Write(8);
        w.Write((ushort)entries);
        void Entry(ushort tag, ushort type, int count, int value)
        {
            w.Write(tag);
            w.Write(type);
            w.Write(count);
            w.Write(value);
        }
        Entry(256, 4, 1, Width);
        Entry(257, 4, 1, Height);
        Entry(258, 3, Channels, Channels == 3 ? bitsAt : Bits);
        Entry(259, 3, 1, 1);
        Entry(262, 3, 1, Channels == 3 ? 2 : 1);
        Entry(273, 4, 1, dataAt);
        Entry(277, 3, 1, Channels);
        Entry(278, 4, 1, Height);
        Entry(279, 4, 1, data.Length);
        Entry(282, 5, 1, resolutionAt);
        Entry(283, 5, 1, resolutionAt + 8);
        Entry(296, 3, 1, 2);
        w.Write(0);
        for (int i = 0; i < 3; i++)
            w.Write((ushort)Bits);
        for (int i = 0; i < 2; i++)
        {
            w.Write(Dpi);
            w.Write(1);
        }
        w.Write(data);
    }

    private void WriteBmp(BinaryWriter w)
    {
        bool gray = Channels == 1;
        int row = ((gray ? 1 : 3) * Width + 3) & ~3, offset = 54 + (gray ? 1024 : 0), ppm = (int)Math.Round(Dpi / 0.0254);
        w.Write((ushort)0x4D42);
        w.Write(offset + row * Height);
        w.Write(0);
        w.Write(offset);
        foreach (int value in new[] { 40, Width, Height, gray ? 0x80001 : 0x180001, 0, row * Height, ppm, ppm, gray ? 256 : 0, 0 })
            w.Write(value);
        for (int i = 0; gray && i < 256; i++)
            w.Write(i * 0x010101);
        var line = new byte[row];
        for (int y = Height - 1; y >= 0; y--)
        {
            for (int x = 0; x < Width; x++)
                for (int c = 0; c < (gray ? 1 : 3); c++)
                    line[x * (gray ? 1 : 3) + c] = (byte)(Sample(y * Width + x, 2 - c) >> 8);
            w.Write(line);
        }
    }

    // JPEG keeps 8 bits; PNG keeps 8 or 16 bits, a 1-bit image is written as 8-bit grey.
    private void WriteCodec(Stream stream, FileFormatType format)
    {
        var image = format == FileFormatType.jpeg || Bits == 1 ? Convert(Channels == 1 ? ColorDepthType.Gray8 : ColorDepthType.Rgb, 128) : this;
        var pixels = image.Channels == 1 ? (image.Bits == 16 ? PixelFormats.Gray16 : PixelFormats.Gray8) : image.Bits == 16 ? PixelFormats.Rgb48 : PixelFormats.Rgb24;
        BitmapEncoder encoder = format == FileFormatType.jpeg ? new JpegBitmapEncoder() : new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(image.Width, image.Height, Dpi, Dpi, pixels, null, image.Data, image.Width * image.PixelBytes)));
        encoder.Save(stream);
    }

    // Reads what Write writes (and other uncompressed TIFF, 8/24-bit BMP, JPEG and PNG files); null when the file can't be read.
    public static PixelImage? Read(string path, out FileFormatType format)
    {
        format = FileFormatType.tiff;
        try
        {
            byte[] b = System.IO.File.ReadAllBytes(path);
            if (b.Length > 54 && b[0] == 'B' && b[1] == 'M')
            {
                format = FileFormatType.bmp;
                return ReadBmp(b);
            }
            if (b.Length > 4 && (b[0] == 0xFF && b[1] == 0xD8 || b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'))
            {
                format = b[0] == 0xFF ? FileFormatType.jpeg : FileFormatType.png;
                return ReadCodec(b);
            }
            format = Path.GetExtension(path).ToLowerInvariant() switch
            {
                ".jpg" or ".jpeg" => FileFormatType.jpeg, ".jpx" or ".jp2" => FileFormatType.jpx, ".png" => FileFormatType.png,
                ".pdf" => FileFormatType.pdf, ".dwf" => FileFormatType.dwf, _ => FileFormatType.tiff,
            };
            return ReadTiff(b);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or InvalidDataException or KeyNotFoundException or IndexOutOfRangeException or NotSupportedException or FormatException)
        {
            return null;
        }
    }

    // Grey stays grey, 16 bits a channel stay 16 bits; everything else is read as 8-bit RGB.
    private static PixelImage ReadCodec(byte[] b)
    {
        var frame = BitmapDecoder.Create(new MemoryStream(b), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
        var f = frame.Format;
        bool gray = f == PixelFormats.BlackWhite || f == PixelFormats.Gray2 || f == PixelFormats.Gray4 || f == PixelFormats.Gray8 || f == PixelFormats.Gray16;
        bool deep = f == PixelFormats.Gray16 || f == PixelFormats.Rgb48 || f == PixelFormats.Rgba64 || f == PixelFormats.Prgba64;
        var image = new PixelImage(frame.PixelWidth, frame.PixelHeight, gray ? 1 : 3, deep ? 16 : 8, (int)Math.Round(frame.DpiX));
        var pixels = gray ? (deep ? PixelFormats.Gray16 : PixelFormats.Gray8) : deep ? PixelFormats.Rgb48 : PixelFormats.Rgb24;
        new FormatConvertedBitmap(frame, pixels, null, 0).CopyPixels(image.Data, image.Width * image.PixelBytes, 0);
        return image;
    }

    private static PixelImage ReadTiff(byte[] b)
    {
        if (b[0] != 'I' || b[1] != 'I' || b[2] != 42)
            throw new InvalidDataException();
        int U16(long at) => BitConverter.ToUInt16(b, (int)at);
        int U32(long at) => BitConverter.ToInt32(b, (int)at);
        var tags = new Dictionary<int, double[]>();
        int ifd = U32(4);
        for (int i = 0; i < U16(ifd); i++)
        {
            int entry = ifd + 2 + i * 12, type = U16(entry + 2), count = U32(entry + 4), size = type == 3 ? 2 : type == 5 ? 8 : 4;
            long at = size * count <= 4 ? entry + 8 : U32(entry + 8);
            tags[U16(entry)] = Enumerable.Range(0, count).Select(k => type == 3 ? U16(at + 2 * k)
                : type == 5 ? (double)U32(at + 8 * k) / Math.Max(1, U32(at + 8 * k + 4)) : U32(at + 4 * k)).ToArray();
        }
        double Tag(int tag, double fallback) => tags.TryGetValue(tag, out var v) ? v[0] : fallback;
        int width = (int)Tag(256, 0), height = (int)Tag(257, 0), channels = (int)Tag(277, 1), bits = (int)Tag(258, 1);
        if (Tag(259, 1) != 1 || channels is not (1 or 3) || bits is not (1 or 8 or 16) || (bits == 1 && channels == 3))
            throw new InvalidDataException();
        var data = tags[273].Zip(tags[279]).SelectMany(s => b.Skip((int)s.First).Take((int)s.Second)).ToArray();
        var image = new PixelImage(width, height, channels, bits, (int)Math.Round(Tag(282, 300)));
        bool whiteIsZero = Tag(262, 1) == 0;
        if (bits != 1)
            data.AsSpan(0, image.Data.Length).CopyTo(image.Data);
        for (int y = 0; bits == 1 && y < height; y++)
            for (int x = 0; x < width; x++)
                image.Data[y * width + x] = (byte)((data[y * ((width + 7) / 8) + x / 8] >> (7 - x % 8) & 1) == 1 ? 255 : 0);
        if (whiteIsZero && bits != 16)
            for (int i = 0; i < image.Data.Length; i++)
                image.Data[i] = (byte)~image.Data[i];
        return image;
    }

    private static PixelImage ReadBmp(byte[] b)
    {
        int I32(int at) => BitConverter.ToInt32(b, at);
        int offset = I32(10), width = I32(18), height = Math.Abs(I32(22)), bpp = BitConverter.ToUInt16(b, 28), palette = 14 + I32(14);
        if (I32(30) != 0 || bpp is not (8 or 24))
            throw new InvalidDataException();
        int row = (width * bpp / 8 + 3) & ~3;
        bool gray = bpp == 8 && Enumerable.Range(0, 256).All(i => palette + 4 * i + 2 >= offset || (b[palette + 4 * i] == b[palette + 4 * i + 1] && b[palette + 4 * i] == b[palette + 4 * i + 2]));
        var image = new PixelImage(width, height, gray ? 1 : 3, 8, I32(38) > 0 ? (int)Math.Round(I32(38) * 0.0254) : 300);
        for (int y = 0; y < height; y++)
        {
            int line = offset + (I32(22) < 0 ? y : height - 1 - y) * row;
            for (int x = 0; x < width; x++)
            {
                int source = bpp == 8 ? palette + 4 * b[line + x] : line + 3 * x;
                for (int c = 0; c < image.Channels; c++)
                    image.Data[(y * width + x) * image.Channels + c] = b[source + (gray ? 0 : 2 - c)];
            }
        }
        return image;
    }
}
