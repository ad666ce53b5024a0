using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;

namespace VeldaNia.Config
{   
    // Configuration file scheme
    // <storage>
    //     <map>
    //         <count>12</count>
    //         <item>
    //             <first>Group</first>
    //             <second>
    //                 <value>value0</value>
    //                 <desc>description0</desc>
    //                 <value_min>min0</value_min>
    //                 <value_max>max0</value_max>
    //                 <value_default>default0</value_default>
    //             </second>
    //         </item>
    //         <item>
    //             <first>1</first>
    //             <second>
    //                 <value>value1</value>
    //                 <desc>description1</desc>
    //                 <value_min>min1</value_min>
    //                 <value_max>max1</value_max>
    //                 <value_default>default1</value_default>
    //             </second>
    //         </item>
    //         <item>
    //             <first>2</first>
    //             <second>
    //                 <value>value2</value>
    //                 <desc>description2</desc>
    //                 <value_min>min2</value_min>
    //                 <value_max>max2</value_max>
    //                 <value_default>default2</value_default>
    //             </second>
    //         </item>
    //         .
    //         .
    //         .
    //     </map>
    // </storage>

    public class Config : IXmlSerializable
    {
        public Vector<Property> Properties { get { return _properties; } }

        private Vector<Property> _properties = new Vector<Property>( 0 );

        private SortedList _groups = new SortedList();

        public Config()
        {
        }

        public PropertyGroup GetGroup( string name )
        {
            if( _groups.ContainsKey( name ) )
            {
                return (PropertyGroup)_groups[name];
            }
            return null;
        }

        private void InitGroups()
        {
            Vector<Property> propCopy = _properties;
            _properties = new Vector<Property>();
            for( int propId = 0; propId < propCopy.Length; propId++ )
            {
                bool isFound = true;
                for( int j = 0; j < _properties.Length; j++ )
                {
                    if( propCopy[propId].name == _properties[j].name )
                    {
                        isFound = false;
                        break;
                    }
                }
                if( isFound )
                {
                    _properties.Add( propCopy[propId] );

                    string groupName = propCopy[propId].GetGroupName();

                    if( _groups[groupName] == null )
                    {
                        _groups[groupName] = new PropertyGroup( groupName );
                    }

                    ( (PropertyGroup)_groups[groupName] ).Add( propCopy[propId] );
                }
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            reader.ReadStartElement( "storage" );
            XmlUtils.Read( reader, _properties, "map" );
            reader.ReadEndElement();
        }

        public void WriteXml( XmlWriter writer )
        {
            writer.WriteStartElement( "storage" );
            XmlUtils.Write( writer, _properties, "map" );
            writer.WriteEndElement();
        }

        public static Config LoadFromString( string xml )
        {
            try
            {
                var conf = new Config();

                using( StringReader stringReader = new StringReader( xml.Replace( "<item_version>", "" ).Replace( "</item_version>", "" ) ) )
                {
                    using( var xmlReader = new XmlTextReader( stringReader ) )
                    {
                        xmlReader.XmlResolver = null;
                        xmlReader.Read();
                        conf.ReadXml( xmlReader );
                        conf.InitGroups();
                    }
                }

                return conf;
            }
            catch
            {
                throw new System.Exception( "Can't load config from string!" );
            }
        }

        public override string ToString()
        {
            using( MemoryStream ms = new MemoryStream() )
            {
                using( XmlTextWriter tw = new XmlTextWriter( ms, Encoding.UTF8 ) )
                {
                    tw.Formatting = Formatting.Indented;
                    tw.WriteStartDocument();
                    this.WriteXml( tw );
                    tw.Flush();
                    ms.Position = 0;
                    StreamReader sr = new StreamReader( ms, System.Text.Encoding.UTF8 );
                    return sr.ReadToEnd();
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute( "code" )]
    [System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
    [System.Xml.Serialization.XmlRootAttribute( Namespace = "", IsNullable = false )]
    public class storage
    {
        private storageMap[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute( "map", Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public storageMap[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute( "code" )]
    [System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
    public class storageMap
    {
        private string countField;

        private storageMapItem[] itemField;

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string count
        {
            get
            {
                return this.countField;
            }
            set
            {
                this.countField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute( "item", Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public storageMapItem[] item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute( "code" )]
    [System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
    public class storageMapItem
    {
        private string firstField;

        private storageMapItemSecond[] secondField;

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string first
        {
            get
            {
                return this.firstField;
            }
            set
            {
                this.firstField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute( "second", Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public storageMapItemSecond[] second
        {
            get
            {
                return this.secondField;
            }
            set
            {
                this.secondField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "4.8.3928.0" )]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute( "code" )]
    [System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
    public class storageMapItemSecond
    {
        private string valueField;

        private string descField;

        private string value_minField;

        private string value_maxField;

        private string value_defaultField;

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string desc
        {
            get
            {
                return this.descField;
            }
            set
            {
                this.descField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string value_min
        {
            get
            {
                return this.value_minField;
            }
            set
            {
                this.value_minField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string value_max
        {
            get
            {
                return this.value_maxField;
            }
            set
            {
                this.value_maxField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute( Form = System.Xml.Schema.XmlSchemaForm.Unqualified )]
        public string value_default
        {
            get
            {
                return this.value_defaultField;
            }
            set
            {
                this.value_defaultField = value;
            }
        }
    }
 
    public class Property : IXmlSerializable, System.ICloneable
    {
        public string name = " ";
        public Value value = new Value();

        public Property()
        {
        }

        public Property( Property property )
        {
            name = string.Copy( property.name );
            value = new Value( property.value );
        }

        public object Clone()
        {
            return new Property( this );
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            name = XmlUtils.ReadString( reader, "first" );
            XmlUtils.Read( reader, value, "second" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, name, "first" );
            XmlUtils.Write( writer, value, "second" );
        }

        public string GetGroupName()
        {
            int dot = name.IndexOf( '.' );
            return dot < 0 ? string.Empty : name.Substring( 0, dot );
        }

        public string GetParameterName()
        {
            return name.Substring( name.IndexOf( '.' ) + 1 );
        }

        public class Value : IXmlSerializable
        {
            public string value = " ";
            public string description = " ";
            public string minValue = " ";
            public string maxValue = " ";
            public string defaultValue = " ";

            public Value()
            {
            }

            public Value( Value v )
            {
                value = string.Copy( v.value );
                description = string.Copy( v.description );
                minValue = string.Copy( v.minValue );
                maxValue = string.Copy( v.maxValue );
                defaultValue = string.Copy( v.defaultValue );
            }

            public XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml( XmlReader reader )
            {
                value = XmlUtils.ReadString( reader, "value" );
                description = XmlUtils.ReadString( reader, "desc" );
                minValue = XmlUtils.ReadString( reader, "value_min" );
                maxValue = XmlUtils.ReadString( reader, "value_max" );
                defaultValue = XmlUtils.ReadString( reader, "value_default" );
            }

            public void WriteXml( XmlWriter writer )
            {
                XmlUtils.Write( writer, value, "value" );
                XmlUtils.Write( writer, description, "desc" );
                XmlUtils.Write( writer, minValue, "value_min" );
                XmlUtils.Write( writer, maxValue, "value_max" );
                XmlUtils.Write( writer, defaultValue, "value_default" );
            }

            public bool Changed()
            {
                return !value.Equals( defaultValue );
            }
        }
    }

    public class PropertyGroup : ICloneable
    {
        public Property[] Properties { get { return Enumerable.Range( 0, _properties.Length ).Select( i => _properties[i] ).ToArray(); } }
        public string Name { get { return _name; } }

        private string _name;
        private Vector<Property> _properties = new Vector<Property>( 0 );

        public PropertyGroup( string name )
        {
            _name = string.Copy( name );
        }

        public PropertyGroup( PropertyGroup propertyGroup )
        {
            _name = string.Copy( propertyGroup.Name );
            _properties = new Vector<Property>( propertyGroup._properties );
        }

        public Property this[int index] { get { return _properties[index]; } }

        public int Length { get { return _properties.Length; } }

        public void Add( Property property )
        {
            if( property.GetGroupName().Equals( _name ) )
            {
                for( int i = 0; i < _properties.Length; i++ )
                {
                    if( _properties[i].GetParameterName().Equals( property.GetParameterName() ) )
                    {
                        return;
                    }
                }
                _properties.Add( property );
            }
            return;
        }

        public bool Changed()
        {
            for( int i = 0; i < _properties.Length; i++ )
            {
                if( _properties[i].value.Changed() )
                {
                    return true;
                }
            }
            return false;
        }

        public object Clone()
        {
            return new PropertyGroup( this );
        }

        public void SetDefault()
        {
            for( int propId = 0; propId < _properties.Length; propId++ )
            {
                _properties[propId].value.value = string.Copy( _properties[propId].value.defaultValue );
            }
        }
    }
}
