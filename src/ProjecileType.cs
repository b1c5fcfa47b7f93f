/// <summary>
/// Three kinds of projectile, with values 0 to 2 in declaration order.
/// </summary>
public enum ProjecileType { Bullet, Missile, Laser }
