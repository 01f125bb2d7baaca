public class BrushTool : AbstractTool
{
}
