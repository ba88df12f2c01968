using UnityEngine;

/// <summary>
/// zone qui découpe ses sous items (le parent des sliding panels) :
/// un sous item entièrement hors de la zone n'est pas visible,
/// un appui hors de la zone n'atteint pas ses sous items
/// </summary>
[AddComponentMenu("Menus/Clipped Area")]
public class UIClippedArea : UIArea
{
    // vrai si le rect est entièrement hors de la zone
    internal bool hides(Rect _r)
    {
        return _r.xMax <= m_rect.xMin || _r.xMin >= m_rect.xMax || _r.yMax <= m_rect.yMin || _r.yMin >= m_rect.yMax;
    }

    // vrai si le point est dans la zone
    internal bool holds(Vector2 _pos)
    {
        return m_rect.Contains(_pos);
    }
}
