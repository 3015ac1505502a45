/*
 * Declares read-write options: a ShareProjects flag and a MaximumThreads integer.
 */
namespace com.ibm.team.scm.common {

    public interface ISccProviderOptions {

        bool ShareProjects { get; set; }

        int MaximumThreads { get; set; }
    }
}
