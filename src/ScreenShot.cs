/*
 * Captures the primary screen into a managed Bitmap through user32 and gdi32 calls. NativeMethods
 * declares the P/Invoke entry points. ScreenCapture.Capture takes the desktop device context,
 * copies it into a compatible memory bitmap, converts that to a Bitmap and keeps it so
 * GetScreenshot can return it later. GetScreenshot returns null until a capture succeeds.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;

[Description("Class file to hold our Win32 API Functions")]
class NativeMethods
{
  [DllImport("user32.dll")]
  public static extern IntPtr GetDC(IntPtr hWnd);
  [DllImport("user32.dll")]
  public static extern IntPtr GetDesktopWindow();
  [DllImport("user32.dll")]
  public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hdc);
  [DllImport("user32.dll")]
  public static extern int GetSystemMetrics(int nIndex);

  [DllImport("gdi32.dll")]
  public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
  [DllImport("gdi32.dll")]
  public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
  [DllImport("gdi32.dll")]
  public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
  [DllImport("gdi32.dll")]
  public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);
  [DllImport("gdi32.dll")]
  public static extern IntPtr DeleteDC(IntPtr hdc);
  [DllImport("gdi32.dll")]
  public static extern bool DeleteObject(IntPtr hObject);

}
public class ScreenCapture {
  /// <summary>
  /// Holds the last successful capture. It stays null until Capture succeeds, and a later failed
  /// capture leaves the earlier image in place.
  /// </summary>
  private Bitmap _ScreenShot;

  /// <summary>
  /// The field is static, so all instances share it. It holds the GDI bitmap handle only between
  /// its creation and deletion inside Capture.
  /// </summary>
  protected static IntPtr bitmapHandle;
  public Bitmap GetScreenshot() {
    return _ScreenShot;
  }

  [Description("Empty constructor, instantiating _screenShot to nothing")]
  public ScreenCapture() {
    _ScreenShot = null;
  }

  [Description("Creates an image of the current desktop")]
  public Bitmap Capture() {
    IntPtr hdcSrc = NativeMethods.GetDC(NativeMethods.GetDesktopWindow());
    IntPtr hdcDest = NativeMethods.CreateCompatibleDC(hdcSrc);
    // Metric indices 0 and 1 are the primary screen's width and height, so with several monitors
    // only the primary area is copied.
    int width = NativeMethods.GetSystemMetrics(0);
    int height = NativeMethods.GetSystemMetrics(1);
    bitmapHandle = NativeMethods.CreateCompatibleBitmap(hdcSrc, width, height);
    // CreateCompatibleBitmap returns zero on failure. In that case both device contexts are
    // released and null is returned, which the form treats as no screenshot.
    if (bitmapHandle != IntPtr.Zero) {
      IntPtr hOld = NativeMethods.SelectObject(hdcDest, bitmapHandle);
      NativeMethods.BitBlt(hdcDest, 0, 0, width, height, hdcSrc, 0, 0, 0x00CC0020); // SRCCOPY
      // The previous object is selected back before the memory DC is deleted, so the captured
      // bitmap is no longer selected into any DC when it is converted and deleted.
      NativeMethods.SelectObject(hdcDest, hOld);
      NativeMethods.DeleteDC(hdcDest);
      NativeMethods.ReleaseDC(NativeMethods.GetDesktopWindow(), hdcSrc);
      Bitmap image = Bitmap.FromHbitmap(bitmapHandle);
      NativeMethods.DeleteObject(bitmapHandle);
      _ScreenShot = image;
      return image;
    }
    NativeMethods.DeleteDC(hdcDest);
    NativeMethods.ReleaseDC(NativeMethods.GetDesktopWindow(), hdcSrc);
    return null;
  }
}
