/*
 * Scales GUI rectangles and font sizes laid out for a fixed native resolution to the current
 * screen, using one uniform factor so that proportions are kept. Setting NativeResolution computes
 * that factor and caches the full-screen rect, so it must be set before any transform call. Until
 * then the factor is zero and every transformed size collapses to zero. The anchored overloads
 * keep an element's scaled distance to a chosen edge or centre inside a container rect, which
 * defaults to the cached screen rect.
 */
using UnityEngine;

public class GUITransformer : MonoBehaviour {

	static float m_uiResScaleFactor;
	static Vector2 m_nativeUIResolution;

	static Rect	m_screen_rect;
		
	public static Vector2 NativeResolution {
		get {return m_nativeUIResolution;}
		set{ 
			m_nativeUIResolution = value;
			
			float scaleX = Screen.width / m_nativeUIResolution.x;
			float scaleY = Screen.height / m_nativeUIResolution.y;
	        // The smaller of the two axis ratios is kept so the scaled layout fits on both axes.
	        // For example, native 1024x768 on a 1920x1080 screen gives 1.875 and 1.40625, so
	        // 1.40625 is used.
	        m_uiResScaleFactor = scaleX;
	        if (scaleY < scaleX)
	        {
	            m_uiResScaleFactor = scaleY;
	        }
			
			// The screen rect is captured only here, so after a screen size change
			// NativeResolution must be set again to refresh both this rect and the factor.
			m_screen_rect = new Rect(0,0,Screen.width,Screen.height);
		}
	}
    
	public static GUIStyle TransformFontSize(GUIStyle _guiStyle)
	{
		GUIStyle styleCopy = new GUIStyle(_guiStyle);
		// The cast truncates, so a size-15 font scaled by 1.40625 becomes 21.
		styleCopy.fontSize = (int)(_guiStyle.fontSize * m_uiResScaleFactor);

		return styleCopy;
	}
	
	public static Rect TransformRect (Rect _rect)
	{
		return new Rect (_rect.x * m_uiResScaleFactor, 
			                _rect.y * m_uiResScaleFactor, 
			                _rect.width * m_uiResScaleFactor, 
			                _rect.height * m_uiResScaleFactor);
	}
	
	public static Rect TransformRect (Rect _rect, GUIHorizontalAnchor _horizontalAnchor, GUIVerticalAnchor _verticalAnchor)
	{
		return TransformRect(_rect,_horizontalAnchor,_verticalAnchor,m_screen_rect);
	}
	
	public static Rect TransformRect (Rect _rect, GUIHorizontalAnchor _horizontalAnchor, GUIVerticalAnchor _verticalAnchor, Rect _innerRect)
	{
		float scale = m_uiResScaleFactor;
		
		Vector2 expectedSize = new Vector2(_rect.width * scale, _rect.height * scale);
		float expectedX = 0.0f;
		float expectedY = 0.0f;
		
		switch( _horizontalAnchor )
		{
		case GUIHorizontalAnchor.Left :
			expectedX = _rect.x * m_uiResScaleFactor;
			break;
		case GUIHorizontalAnchor.Right :
			// Keeps the rect's native gap to the right edge, scaled, measured from the container's
			// right side. For example, native width 1024, x 900, width 100, scale 2 and container
			// width 2048 give 2048 - 24*2 - 200 = 1800.
			expectedX = _innerRect.width - ( m_nativeUIResolution.x - _rect.xMax ) * m_uiResScaleFactor - expectedSize.x;
			break;
		case GUIHorizontalAnchor.Center :
			// Keeps the scaled offset of the rect's centre from the native centre, measured from
			// the container's centre.
			expectedX = ( _innerRect.width / 2.0f ) - (( m_nativeUIResolution.x / 2.0f ) - ( _rect.x + _rect.width / 2.0f )) * m_uiResScaleFactor - ( expectedSize.x / 2.0f );
			break;
		}
		
		switch( _verticalAnchor )
		{
		case GUIVerticalAnchor.Top :
			expectedY = _rect.y * m_uiResScaleFactor;
			break;
		case GUIVerticalAnchor.Bottom :
			expectedY = _innerRect.height - ( m_nativeUIResolution.y - _rect.yMax ) * m_uiResScaleFactor - expectedSize.y;
			break;
		case GUIVerticalAnchor.Center :
			expectedY = ( _innerRect.height / 2.0f ) - (( m_nativeUIResolution.y / 2.0f ) - ( _rect.y + _rect.height / 2.0f )) * m_uiResScaleFactor - ( expectedSize.y / 2.0f );
			break;
		}
		
		return new Rect( expectedX, expectedY, expectedSize.x, expectedSize.y );
	}
	
}
