/*
 * Declares a service with two postCompactRender overloads that take a URI and return a string. The
 * second overload also takes a cookie, an oauth_token and a request_token_secret.
 */
using System;
using com.ibm.team.repository.service;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.compacts;
using com.ibm.team.workitem.common.workflow;
using com.ibm.team.repository.common.services;
using System.ServiceModel;
using com.ibm.team.repository.common.query.ast;
using com.ibm.team.repository.common.content;
using com.ibm.team.workitem.common;
using System.Web;
using com.ibm.team.repository.common.query;


namespace com.ibm.team.process.ui.richhover
{
    public interface ICompactRenderingContentService
    {
        String postCompactRender(String uri);

				String postCompactRender(  String uri, String cookie, String oauth_token, String request_token_secret );
    }
}
