/*
 * Tracks one pointer contact: each position feeds a differentiator, whose velocity is then
 * low-pass filtered; call first when the contact starts, then next for each move.
 */
using UnityEngine;
using Filtres;

public class ContactTracker
{
    Filtres.PasseBas pb = new PasseBas();
    Filtres.Derivee dev = new Derivee();

    public ContactTracker()
    {
        // Real time keeps the speed measurable while game time is scaled or paused.
        pb.f_for_ui = true;
        dev.f_for_ui = true;
    }

    public void first(Vector2 p)
    {
        dev.reset(p);
        pb.reset(dev.output);
    }

    public void next(Vector2 p)
    {
        dev.set(p);
        pb.set(dev.output);
    }

    public void update()
    {

    }

    public Vector2 Pos
    {
        get { return dev.input; }
    }

    public Vector2 Speed
    {
        get { return pb.output; }
    }
}
