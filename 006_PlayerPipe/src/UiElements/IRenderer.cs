namespace Player.Pipe.UiElements
{
    /// <summary>
    /// A frame-drawing element that VideoHost shows as its ImageHost; RendererFactory makes one per
    /// player type.
    /// </summary>
    internal interface IRenderer
    {
    }
}
