/// <summary>
/// The drive academy's finish message; the academy only keeps a reference to it.
/// </summary>
public class DAFinishMessage
{
}
