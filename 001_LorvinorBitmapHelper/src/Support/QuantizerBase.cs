namespace Lorvinor.BitmapHelper.Support
{
    /// <summary>
    /// Base class of the quantizers that convert a bitmap to an indexed one.
    /// </summary>
    public abstract class QuantizerBase
    {
    }
}
