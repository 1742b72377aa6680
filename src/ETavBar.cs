/// <summary>
/// Table variant with no members of its own beyond ETavTable.
/// </summary>
public class ETavBar : ETavTable
{
}
