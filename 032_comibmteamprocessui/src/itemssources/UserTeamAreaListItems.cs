using com.ibm.team.foundation.ui;
using com.ibm.team.repository.common;

using System.Windows;
using System.Windows.Controls;

using com.ibm.team.repository.common;
using com.ibm.team.repository.client;
using com.ibm.team.process.common;
using com.ibm.team.workitem.rcp.ui.@internal.timeline;
using com.ibm.team.foundation.common.text;
using com.ibm.team.process.common.advice.runtime;
using com.ibm.team.foundation.ui.controls;
using com.ibm.team.repository.client.login;
using com.ibm.team.foundation.ui.forms;
using com.ibm.team.process.ui.usercontrols.bar;
using com.ibm.team.foundation.ui.providers;
using com.ibm.team.repository.common.json;
using com.ibm.team.process.ui.advice;
using com.ibm.team.process.ui.usercontrols.bar.internalimpl;
using com.ibm.team.process.community.common;
using com.ibm.team.process.common.advice;
using com.ibm.team.process.common.provider;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.service;
using com.ibm.team.process.client;
using com.ibm.team.repository.common.json.util;
using com.ibm.team.repository.common.query.ast;
using com.ibm.team.process.client.provider;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.@internal.anoncache;
using com.ibm.team.repository.common.query;
using com.ibm.team.workitem.common.@internal.dto;
using com.ibm.team.workitem.common.query;
using com.ibm.team.repository.@internal.annotation;
using com.ibm.team.workitem.common.@internal.rest.client.query;
using com.ibm.team.process.common.@internal.rest.client.providerinfo;
using com.ibm.team.process.common.providerProxy;
using com.ibm.team.workitem.client;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;

using Microsoft.Win32;
using com.ibm.team.repository.client.service;
using com.ibm.team.repository.common.content;
using com.ibm.team.process.ui.common;
using com.ibm.team.process.ui.preferences;
using com.ibm.team.process.ui.usercontrols.usergroupicon;

namespace com.ibm.team.process.ui.itemssources
{
}
