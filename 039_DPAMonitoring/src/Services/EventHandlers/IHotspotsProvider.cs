/*
 * Declares a hotspot query that takes a count and a time threshold and returns payloads, each
 * paired with an integer.
 */
namespace DPA.Monitoring.Services.EventHandlers {
  using System;
  using System.Collections.Generic;

  public interface IHotspotsProvider {
    IReadOnlyCollection<Tuple<int, HotspotsPayload>> GetHotSpots(int count, TimeSpan threshold);
  }
}
