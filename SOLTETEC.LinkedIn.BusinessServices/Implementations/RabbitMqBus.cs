/*
 * Holds one process-wide EasyNetQ bus and its advanced bus in static fields. Set RabbitMqHost and
 * call Init before any other member is used, because the other members read the fields Init sets
 * and would fail on null. The GetAdvancedBus overloads declare exchanges and queues and, where a
 * queue is given, bind it. All overloads return the same shared advanced bus.
 */
using EasyNetQ;
using EasyNetQ.Topology;
 
namespace SOLTETEC.LinkedIn.BusinessServices.Implementations
{
    public sealed class RabbitMqBus
    {
        /// <summary>
        /// Passed to RabbitHutch.CreateBus as its connection string.
        /// </summary>
        public static string RabbitMqHost;
        private static IBus Bus;
        private static IAdvancedBus AdvancedBus;

        public static void Init()
        {
            Bus = RabbitHutch.CreateBus(RabbitMqHost);
            AdvancedBus = Bus.Advanced;
        }
        public static IBus GetBus()
        {
            return Bus;
        }
        public static IAdvancedBus GetAdvancedBus()
        {
            return AdvancedBus;
        }

        public static IAdvancedBus GetAdvancedBus(string exchangeName, string exchangeType, out IExchange exchange)
        {
            // Declares the exchange as non-passive, durable and not auto-deleted.
            exchange = AdvancedBus.ExchangeDeclare(name: exchangeName, type: exchangeType, false, true, false, false, null, false);
            return AdvancedBus;
        }

        public static IAdvancedBus GetAdvancedBus(string queueName, out IQueue queue)
        {
            // The queue and the direct exchange share one name and are bound with an empty routing
            // key. This matches publishers that use an empty key.
            queue = AdvancedBus.QueueDeclare(name: queueName, false, true, false);
            var exchange = AdvancedBus.ExchangeDeclare(name: queueName, type: "direct", false, true, false);
            AdvancedBus.Bind(exchange, queue, string.Empty);
            return AdvancedBus;
        }

        public static IAdvancedBus GetAdvancedBus(string queueName, string exchangeName, string type, out IQueue queue, string routingKey = "")
        {
            // The routing key defaults to empty, which suits direct exchanges that publish with an
            // empty key.
            queue = AdvancedBus.QueueDeclare(name: queueName, false, true, false);
            var exchange = AdvancedBus.ExchangeDeclare(name: exchangeName, type: type, false, true, false);
            AdvancedBus.Bind(exchange, queue, routingKey);
            return AdvancedBus;
        }

        public static void Dispose()
        {
            // Only the advanced bus is disposed here.
            AdvancedBus.Dispose();
        }

        public static void PublishMessage(IAdvancedBus advancedBus, IExchange exchange, string message)
        {
            // Unlike the raw byte publishing in the notification service, this wraps the text in
            // Message<string>, which the bus serializes.
            advancedBus.Publish(exchange, string.Empty, true, new Message<string>(message));
        }
    }
}
