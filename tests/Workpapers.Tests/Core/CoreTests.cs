/*
 * Checks that ConcreteConverter lets Json.NET read a list declared with an interface element type.
 * The item converter named on Shapes builds each element as a Square, and writing the read object
 * back gives the same JSON text.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Workpapers.Next.Core.Utilities.JsonConverters;
using Xunit;

namespace Workpapers.Tests.Core
{
    public class CoreTests
    {
        public interface IShape { string Name { get; } }

        public class Square : IShape { public string Name { get; set; } public int Side { get; set; } }

        public class Drawing
        {
            /// <summary>
            /// ItemConverterType applies the converter to each list element rather than to the
            /// list, giving the interface items a concrete type to deserialize into.
            /// </summary>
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
