namespace DMF.DocEngine.OnScreen
{
    /// <summary>A window that shows documents at a scale (the main window is one).</summary>
    public interface IZoom
    {
    }
}
