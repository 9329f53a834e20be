namespace CintaStudio.Models
{
    /// <summary>Where RenderService draws the logo beside the text.</summary>
    public enum LogoPosition { Left, Right, Both }
}
