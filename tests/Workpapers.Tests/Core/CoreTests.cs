using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Workpapers.Next.Core.Base;
using Workpapers.Next.Core.Interfaces;
using Workpapers.Next.Core.Utilities.JsonConverters;
using Xunit;

namespace Workpapers.Tests.Core
{
    public class CoreTests
    {
        private class Invoice : Entity<int>
        {
            public Invoice(int id) { Id = id; }

            public void Approve() => DomainEvents.Add(new Approved());

            public void Void() => DomainEvents.Add(new Voided());
        }

        private class Approved : IDomainEvent
        {
            public DateTime DateTimeOccurred { get; } = DateTime.UtcNow;
        }

        private class Voided : IDomainEvent
        {
            public DateTime DateTimeOccurred { get; } = DateTime.UtcNow;
        }

        private class ApprovedHandler : IHandle<Approved>
        {
            public int Handled;

            public void Handle(Approved args) => Handled++;
        }

        // L12: an entity collects the events it raises until they are dispatched.
        [Fact]
        public void Entity_KeepsRaisedEventsUntilDispatched()
        {
            IEntity<int> invoice = new Invoice(7);
            ((Invoice)invoice).Approve();
            ((Invoice)invoice).Void();
            ((Invoice)invoice).Approve();
            var handler = new ApprovedHandler();

            invoice.DomainEvents.Dispatch(handler);

            Assert.Equal(7, invoice.Id);
            Assert.Equal(2, handler.Handled);
            Assert.IsType<Voided>(Assert.Single(invoice.DomainEvents));

            invoice.DomainEvents.Dispatch(handler);
            Assert.Equal(2, handler.Handled);
        }

        public interface IShape { string Name { get; } }

        public class Square : IShape { public string Name { get; set; } public int Side { get; set; } }

        public class Drawing
        {
            [JsonProperty("Shapes", ItemConverterType = typeof(ConcreteConverter<IShape, Square>))]
            public List<IShape> Shapes { get; set; }
        }

        [Fact]
        public void ConcreteConverter_ReadsInterfaceItemsAsTheConcreteTypeAndWritesThemBack()
        {
            var json = JsonConvert.SerializeObject(new Drawing { Shapes = new List<IShape> { new Square { Name = "a", Side = 3 } } });

            var read = JsonConvert.DeserializeObject<Drawing>(json);

            var square = Assert.IsType<Square>(read.Shapes.Single());
            Assert.Equal("a", square.Name);
            Assert.Equal(3, square.Side);
            Assert.Equal(json, JsonConvert.SerializeObject(read));
        }
    }
}
