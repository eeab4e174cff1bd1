// Stand-in for ConfigInjector's IValueParser (ConfigInjector.dll): the interface a custom
// setting-value parser implements. Only the members the encryption library implements.
using System;

namespace ConfigInjector.Infrastructure.ValueParsers
{
    public interface IValueParser
    {
        int SortOrder { get; }

        bool CanParse(Type settingValueType);

        object Parse(Type settingValueType, string settingValueString);
    }
}
