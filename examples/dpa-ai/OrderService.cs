/*
 * Holds orders in memory and sums their prices by exact customer name, giving 0 when none match.
 * Report adds Total for each given name, so a repeated name counts twice.
 */
using System.Collections.Generic;
using System.Linq;

namespace Shop
{
  public class OrderService
  {
    private readonly List<Order> myOrders = new();

    public void Add(Order order) => myOrders.Add(order);

    public decimal Total(string customer)
    {
      return myOrders.Where(order => order.Customer == customer).Sum(order => order.Price);
    }

    public decimal Report(IEnumerable<string> customers)
    {
      decimal total = 0;
      foreach (var customer in customers)
        total += Total(customer);
      return total;
    }
  }
}
