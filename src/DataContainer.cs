using System;
using UnityEngine;

/// <summary>
/// Holds what the pages save: each picture as PNG bytes beside its byte count, and the saved points of view.
/// </summary>
public class DataContainer
{
    public static int LogoSize { get; private set; }
    public static byte[] Logo { get; private set; }
    public static int PDF1Size { get; private set; }
    public static byte[] PDF1 { get; private set; }
    public static int PDF2Size { get; private set; }
    public static byte[] PDF2 { get; private set; }
    public static int[] ImageSizes { get; private set; }
    public static byte[][] Images { get; private set; }

    public static void SetLogo(int size, byte[] bytes)
    {
        LogoSize = size;
        Logo = bytes;
    }

    public static void SetPDF1(int size, byte[] bytes)
    {
        PDF1Size = size;
        PDF1 = bytes;
    }

    public static void SetPDF2(int size, byte[] bytes)
    {
        PDF2Size = size;
        PDF2 = bytes;
    }

    public static void SetImages(int[] sizes, byte[][] bytes)
    {
        ImageSizes = sizes;
        Images = bytes;
    }

    /// <summary>
    /// A point of view as saved: its position as the bytes of a Vector3, and its angle.
    /// </summary>
    [Serializable]
    public class PointOfViewData
    {
        public byte[] position;
        public float angle;
    }

    /// <summary>
    /// Reads x, y and z as three floats in a row.
    /// </summary>
    public static Vector3 FormatBytesToVector3Static(byte[] bytes)
    {
        return new Vector3(BitConverter.ToSingle(bytes, 0), BitConverter.ToSingle(bytes, 4), BitConverter.ToSingle(bytes, 8));
    }
}
