using WeighbridgeModule.Model;

namespace WeighbridgeModule.ViewModel
{
    /// <summary>
    /// The data that the ticket views bind to.
    /// </summary>
    internal class TicketViewModel
    {
        public Ticket Ticket { get; set; }

        public int SelectedScaleId { get; set; }

        public Session Session { get; set; }
    }
}
