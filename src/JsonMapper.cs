/*
 * Wraps LitJson's mapper after the static constructor registers conversions once. Floats are
 * written as doubles, JSON doubles are read into float members, and JSON ints are read into long
 * members.
 */
using UnityEngine;
using System;

using LitJson;

public class JsonMapper {
	static JsonMapper() {
		ExporterFunc<float> ex = (float obj, JsonWriter writer) =>{
			writer.Write(Convert.ToDouble(obj));
		};
		
		LitJson.JsonMapper.RegisterExporter<float>( ex );
		
		ImporterFunc<double,float> im = (double input) => {
			return Convert.ToSingle(input);
		};
		LitJson.JsonMapper.RegisterImporter(im);
		
		ImporterFunc<int,long> im2 = (int input) => {
			return Convert.ToInt64(input);
		};
		LitJson.JsonMapper.RegisterImporter(im2);
	}

	public static T ToObject<T>( string json ) {
		return LitJson.JsonMapper.ToObject<T>( json );
	}

	public static string ToJson( object obj ) {
		return LitJson.JsonMapper.ToJson( obj );
	}

}
