// Stand-in for NGUI's UISprite (third-party UI library)

/// <summary>A widget showing one sprite of an atlas (the art is not part of the project).</summary>
public class UISprite : UIWidget
{
}
