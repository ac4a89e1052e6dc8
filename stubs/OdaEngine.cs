// Stand-in for the native CAD drawing engine under OdaCadSharpClr (a CAD system, not rebuilt here).
// It draws nothing: each call keeps what it was given in the YZOdaState of the view it names,
// where a test can read it. Opening reads the file through and reports the share read as
// progress; a file that cannot be read fails to open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

public struct HWND__
{
    int unused;
}

public enum YZRenderMode
{
    Wireframe2D,
    Wireframe,
    HiddenLine,
    FlatShaded,
    GouraudShaded
}

public delegate void YZProgressCallback(float progress);

/// <summary>
/// A native view: a handle to the state its calls keep.
/// </summary>
public struct YZOda
{
    internal IntPtr m_state;
}

public class YZOdaState
{
    /// <summary>Every view created, in creation order.</summary>
    public static readonly List<YZOdaState> Created = new List<YZOdaState>();

    public YZProgressCallback Progress;
    public IntPtr Window;
    public string File;
    public bool Open;
    public int Height, Width, Updates, Homes;
    public YZRenderMode RenderMode;
    public (int Red, int Green, int Blue) Background;
    public readonly List<(int FromX, int FromY, int ToX, int ToY)> Rotations = new List<(int, int, int, int)>();
    public readonly List<(int X, int Y, int Delta)> Zooms = new List<(int, int, int)>();
}

public static unsafe class ModuleDll
{
    static YZOdaState state(YZOda* oda)
    {
        return (YZOdaState)GCHandle.FromIntPtr(oda->m_state).Target;
    }

    public static YZOda* YzView_create()
    {
        var oda = (YZOda*)Marshal.AllocHGlobal(sizeof(YZOda));
        var created = new YZOdaState();
        YZOdaState.Created.Add(created);
        oda->m_state = GCHandle.ToIntPtr(GCHandle.Alloc(created));
        return oda;
    }

    /// <summary>
    /// Starts the engine for the view and keeps the callback that opening reports progress to.
    /// </summary>
    public static bool YzView_init(YZOda* oda, YZProgressCallback progress)
    {
        state(oda).Progress = progress;
        return true;
    }

    public static bool YzView_open(YZOda* oda, HWND__* window, char* path)
    {
        var view = state(oda);
        string file = new string(path);
        try
        {
            using (var stream = System.IO.File.OpenRead(file))
            {
                var buffer = new byte[4096];
                long read = 0;
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    read += count;
                    view.Progress(100f * read / stream.Length);
                }
                if (read == 0)
                    view.Progress(100f);
            }
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return false;
        }
        view.Window = (IntPtr)window;
        view.File = file;
        view.Open = true;
        return true;
    }

    /// <summary>
    /// Sets the device rectangle the view draws in.
    /// </summary>
    public static void YzView_initializeView(YZOda* oda, int left, int bottom, int right, int top)
    {
        state(oda).Height = bottom - top;
        state(oda).Width = right - left;
    }

    public static void YzView_update(YZOda* oda)
    {
        state(oda).Updates++;
    }

    public static void YzView_close(YZOda* oda)
    {
        state(oda).Open = false;
    }

    public static void YzView_SetRenderMode(YZOda* oda, YZRenderMode mode)
    {
        state(oda).RenderMode = mode;
    }

    public static void YzView_setBackgroundColor(YZOda* oda, int red, int green, int blue)
    {
        state(oda).Background = (red, green, blue);
    }

    public static void YzView_handleViewRotation(YZOda* oda, int fromX, int fromY, int toX, int toY)
    {
        state(oda).Rotations.Add((fromX, fromY, toX, toY));
    }

    public static void YzView_handleZoom(YZOda* oda, int x, int y, int delta)
    {
        state(oda).Zooms.Add((x, y, delta));
    }

    public static void YzView_viewHome(YZOda* oda)
    {
        state(oda).Homes++;
    }
}
