/*
 * Converts metadata schema models into PluginLoader DTOs. The extension-schema entry point maps
 * each named property through the ISchema overload, which picks a DTO branch by the schema's
 * runtime type and recurses into list elements and group properties, so nested schemas become
 * nested DTOs. Missing descriptions and examples become empty strings, and an unhandled schema
 * kind or value type throws.
 */
using System;
using System.Linq;
using Alvezo.Metadata;


namespace MeldaTro.Lib.Onvif;

public static class ExtensionSchemaExtensions
{
	/// <summary>
	/// Type checks run in order and the first match wins. A group holding a list of enums therefore
	/// yields a group DTO, then a list DTO, then an enum DTO. Any other schema type throws
	/// NotSupportedException.
	/// </summary>
	public static PluginLoader.SchemaDto MapToDto(ISchema schema)
	{
		if (schema is EnumSchema enumSchema)
		{
			var result = new PluginLoader.SchemaDto {
				EnumSchema = new PluginLoader.EnumSchemaDto() {
					Description = enumSchema.Description??"",
					Type = MapValueTypeToDto(enumSchema.Type),
					ExampleString = enumSchema.Example?.ToString() ?? ""
				},
			};
			// Values are appended into the collection the DTO already owns rather than assigned.
			result.EnumSchema.Values.Add(enumSchema.Values);
			result.EnumSchema.IsOpen = enumSchema.IsOpen;

			return result;
		}

		if (schema is ValueSchema valueSchema)
		{
			return new PluginLoader.SchemaDto {
				Value = new PluginLoader.ValueSchemaDto() {
					Description = valueSchema.Description??"",
					Type = MapValueTypeToDto(valueSchema.Type),
					ExampleString = valueSchema.Example?.ToString() ?? ""
				}
			};
		}
		
		if (schema is ListSchema listSchema)
		{
			return new PluginLoader.SchemaDto {
				List = new PluginLoader.ListSchemaDto() {
					Description = listSchema.Description??"",
					Element = MapToDto(listSchema.Element),
				}
			}; 
		}

		if (schema is GroupSchema groupSchema)
		{
			return new PluginLoader.SchemaDto {
				Group = new PluginLoader.GroupSchemaDto() {
					Description = groupSchema.Description??"",
					Properties = {
						groupSchema.Properties?.ToDictionary(kv => kv.Key, kv => MapToDto(kv.Value))
					}
				}
			};
		}

		throw new NotSupportedException();
	}

	/// <summary>
	/// Property keys are kept as they are, and each value is converted by the recursive ISchema
	/// overload.
	/// </summary>
	public static PluginLoader.ExtensionSchemaDto MapToDto(this ExtensionSchema model)
	{
		var result = new PluginLoader.ExtensionSchemaDto()
		{
			Description = model.Description ?? "",
			IsEvent = model.IsEvent,
			Properties = {
				(model.Properties?.ToDictionary(kv => kv.Key, kv => MapToDto(kv.Value)))
			}
		};
		return result;
	}
	
	
	
	/// <summary>
	/// Each value kind maps to the DTO kind of the same name; an unlisted kind throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private static PluginLoader.ValueTypeDto MapValueTypeToDto(Alvezo.Metadata.ValueType type)
	{
		return type switch
		{
			Alvezo.Metadata.ValueType.Bool => PluginLoader.ValueTypeDto.Bool,
			Alvezo.Metadata.ValueType.Int => PluginLoader.ValueTypeDto.Int,
			Alvezo.Metadata.ValueType.Float => PluginLoader.ValueTypeDto.Float,
			Alvezo.Metadata.ValueType.String => PluginLoader.ValueTypeDto.String,
			Alvezo.Metadata.ValueType.Variant => PluginLoader.ValueTypeDto.Variant,
			_ => throw new ArgumentOutOfRangeException()
		};
	}
}
