/*
 * Immutable order that pairs a customer name with its price.
 */
namespace Shop
{
  public class Order
  {
    public Order(string customer, decimal price)
    {
      Customer = customer;
      Price = price;
    }

    public string Customer { get; }

    public decimal Price { get; }
  }
}
