using com.ibm.team.foundation.ui;
using com.ibm.team.repository.common;

using System.Windows;
using System.Windows.Controls;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.service;
using com.ibm.team.process.client;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;

using Microsoft.Win32;

namespace com.ibm.team.process.ui.itemssources
{
}
