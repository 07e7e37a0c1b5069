/// <summary>
/// A menu in a sub-menu navigation system (see SubMenu).
/// </summary>
public interface ISubMenu
{
}
