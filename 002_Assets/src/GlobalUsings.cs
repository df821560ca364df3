// Names the files use for classes declared under another name, one line a name (this file merges
// as a union, so each part adds its own lines).
global using PropertyScope = PropertySystem.PropertyFlags;
global using ChangeHandlerHandle = PropertySystem.PropertyChangeListener;
global using ChangeHandlerId = PropertySystem.PropertyChangeListener;
global using LocString = LocalizedString;
global using LocalisedString = LocalizedString;
global using StringID = LocalizedString;
global using TextEntryData = TextEntry;
global using FormatHelper = StringExtensions;
global using StringUtil = StringExtensions;
global using CollectionUtil = Cxf;
global using Cck = talneria.TextFieldAttribute;
global using Cak = talneria.NumericFieldAttribute;
global using IntRange = talneria.RangePropertyAttribute;
global using RangeGenericProperty = talneria.RangePropertyAttribute;
global using Ctl = Cor;
global using Cgu = UnitsAttribute;
global using TypeNameUtil = TypeExtensions;
global using Cjh = TypeExtensions;
