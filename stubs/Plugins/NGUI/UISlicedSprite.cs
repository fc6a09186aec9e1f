// Stand-in for NGUI's UISlicedSprite (third-party UI library)

/// <summary>A sprite drawn as nine slices so its border keeps its size when stretched.</summary>
public class UISlicedSprite : UISprite
{
}
