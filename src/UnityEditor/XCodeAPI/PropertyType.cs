namespace UnityEditor.XCodeAPI
{
    internal enum PropertyType
    {
        /// <summary>
        /// Each member sets how the property is written into the project file.
        /// </summary>
        Regular,            // BuildType = {PropertyValue}
        RegularList,        // BuildType = ( {PropertyValues AreDelimited} )
        CommentedGuid,      // BuildType = {PropertyValue/*PropertyComment*/}
        CommentedGuidList,  // BuildType = ( {PropertyValue/*PropertyComment*/AreDelimited} )
        BuildPropertiesList,// buildProperties = {aggregate of BuildProperties}
        ProjectAttributeList, //attributes = {aggregate of ProjectAttributes}
        ProjectReferenceList, //attributes = valueList{valueItem*/*comment*/Delimited}
        /// <summary>
        /// None is listed last, so the default value is Regular.
        /// </summary>
        None
    }
}
