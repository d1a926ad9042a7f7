/// <summary>
/// Seven body kinds, from stars and moons to black holes and wormholes.
/// </summary>
public enum BodySizeClass {
    Star,
    GasGiant,
    RockyPlanet,
    Moon,
    Satellite,
    BlackHole,
    WormHole
}
