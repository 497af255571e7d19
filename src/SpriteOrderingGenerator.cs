//hands out sorting orders, each one step above the previous, so that sprites drawn on top of another (hats, crates) fit in between
public class SpriteOrderingGenerator
{
    private int orderStep;
    private int currentOrder;

    public SpriteOrderingGenerator(int _orderStep)
    {
        orderStep = _orderStep;
    }

    public int RequestNewOrder()
    {
        currentOrder += orderStep;
        return currentOrder;
    }
}
