using System.Collections.Generic;

/// <summary>
/// One continuous strand of cream: the particles poured since the last flavour change.
/// </summary>
public class CreamStrand
{
    public List<CreamParticle> Particles = new List<CreamParticle>();
}
