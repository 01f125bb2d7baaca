public class PenAddTool : AbstractTool
{
}
