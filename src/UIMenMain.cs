/// <summary>
/// A page type with no members of its own; all behaviour comes from UIPage.
/// </summary>
public class UIMenMain : UIPage
{
}
