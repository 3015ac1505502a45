/*
 * Declares a class whose only member is an empty parameterless constructor, so it holds no state
 * and does nothing when created.
 */
using System.Windows;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common;
using com.ibm.team.foundation.core.operations;

namespace com.ibm.team.scm.ui.util
{
    class DeleteComponentUtility
    {
        public DeleteComponentUtility()
        {
        }
    }
}
