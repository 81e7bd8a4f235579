using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EVVIVIO.X11;

/// <summary>
/// The libX11 calls used for screen capture.
/// </summary>
public static class XLib
{
    private const string LibX11 = "libX11.so.6";

    /// <summary>Plane mask that takes every bit plane.</summary>
    public static nuint AllPlanes => nuint.MaxValue;

    /// <param name="displayName">Null takes the DISPLAY environment variable.</param>
    [DllImport(LibX11)]
    public static extern XDisplayHandle XOpenDisplay(string? displayName);

    [DllImport(LibX11)]
    internal static extern int XCloseDisplay(IntPtr display);

    [DllImport(LibX11)]
    public static extern nuint XDefaultRootWindow(XDisplayHandle display);

    [DllImport(LibX11)]
    public static extern int XGetWindowAttributes(XDisplayHandle display, nuint window, ref XWindowAttributes attributes);

    [DllImport(LibX11)]
    public static extern XImageHandle XGetImage(XDisplayHandle display, nuint drawable, int x, int y, uint width, uint height, nuint planeMask, ImageFormat format);

    [DllImport(LibX11)]
    internal static extern int XDestroyImage(IntPtr image);
}

public enum ImageFormat
{
    XYBitmap = 0,
    XYPixmap = 1,
    ZPixmap = 2,
}

/// <summary>Xlib's XWindowAttributes, field for field.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct XWindowAttributes
{
    public int x, y;
    public int width, height;
    public int border_width;
    public int depth;
    public IntPtr visual;
    public nuint root;
    public int @class;
    public int bit_gravity;
    public int win_gravity;
    public int backing_store;
    public nuint backing_planes;
    public nuint backing_pixel;
    public int save_under;
    public nuint colormap;
    public int map_installed;
    public int map_state;
    public nint all_event_masks;
    public nint your_event_mask;
    public nint do_not_propagate_mask;
    public int override_redirect;
    public IntPtr screen;
}

/// <summary>The leading fields of Xlib's XImage, up to the colour masks.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct XImage
{
    public int width, height;
    public int xoffset;
    public int format;
    public IntPtr data;
    public int byte_order;
    public int bitmap_unit;
    public int bitmap_bit_order;
    public int bitmap_pad;
    public int depth;
    public int bytes_per_line;
    public int bits_per_pixel;
    public nuint red_mask;
    public nuint green_mask;
    public nuint blue_mask;
}

/// <summary>A Display*, closed with XCloseDisplay.</summary>
public sealed class XDisplayHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    public XDisplayHandle() : base(true)
    {
    }

    protected override bool ReleaseHandle()
    {
        XLib.XCloseDisplay(handle);
        return true;
    }
}

/// <summary>An XImage*, freed with XDestroyImage.</summary>
public sealed class XImageHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    public XImageHandle() : base(true)
    {
    }

    protected override bool ReleaseHandle()
    {
        XLib.XDestroyImage(handle);
        return true;
    }
}
