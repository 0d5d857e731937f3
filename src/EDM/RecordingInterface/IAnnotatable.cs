/*
 * Contract for an object holding AnnotationItem entries: list, search by pattern, filter by type,
 * name or type with identity, add, remove, clear, save and load, with mutators returning bool.
 */
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
	public interface IAnnotatable
	{
		IList<AnnotationItem> Annotations { get; }
		IList<AnnotationItem> SearchAnnotation(string searchPattern);
		List<AnnotationItem> GetAnnotationByType(AnnotationType type);
		AnnotationItem GetAnnotationByName(string name);
		List<AnnotationItem> GetAnnotationByTypeAndIdentity(AnnotationType type, string idendity);
		bool AddAnnotation(AnnotationItem item);
		bool RemoveAnnotation(AnnotationItem item);
		bool ClearAnnotation();
		bool SaveAnnotations();
		bool LoadAnnotations();
	}
}
