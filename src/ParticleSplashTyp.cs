/// <summary>
/// Kinds of hit-splash and explosion particle effects, with explosions by size or weapon.
/// </summary>
public enum ParticleSplashTyp
{
    Default,
    Human,
    Cement,
    Metal,
    ExplosionSmall,
    ExplosionMidum,
    ExplosionBig,
    ExplosionGrenade,
    ExplosionArtillary
}
